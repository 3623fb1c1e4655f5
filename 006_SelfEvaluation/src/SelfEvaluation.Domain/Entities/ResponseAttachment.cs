/*
 * Carries a file attached to one ResponseValue, keyed by ResponseValueId: name, extension, type,
 * size, raw bytes and creation and update times, plus a navigation back to that ResponseValue.
 */
using System;

namespace SelfEvaluation.Domain.Entities
{
    public class ResponseAttachment
    {
        public virtual int ResponseValueId { get; set; }
        public virtual string Filename { get; set; }
        public virtual string Extension { get; set; }
        public virtual string Type { get; set; }
        public virtual int Size { get; set; }
        public virtual byte[] Data { get; set; }
        public virtual DateTime CreatedAt { get; set; }
        public virtual DateTime UpdatedAt { get; set; }

        public virtual ResponseValue ResponseValue { get; set; }
    }
}
