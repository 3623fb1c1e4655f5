/*
 * Carries an uploaded CV's name, extension, type, size and raw bytes plus timestamps; ResponseMap
 * attaches it to a Response as a lazily loaded, fully cascaded one-to-one.
 */
using System;

namespace SelfEvaluation.Domain.Entities
{
    public class CvFile
    {
        public virtual int ResponseId { get; set; }
        public virtual string Filename { get; set; }
        public virtual string Extension { get; set; }
        public virtual string Type { get; set; }
        public virtual int Size { get; set; }
        public virtual byte[] Data { get; set; }
        public virtual DateTime CreatedAt { get; set; }
        public virtual DateTime UpdatedAt { get; set; }

        public virtual Response Response { get; set; }
    }
}
