/*
 * Serializable models for the pause service: an event identified by admin server, event id and
 * student id, and a pause that adds start and end times to that same identity.
 */
using System;
using System.Collections.Concurrent;
using ELDANOR.Data.Models;
using System.Collections.Generic;
using FenvoRo.Caching;
using ELDANOR.Common;
using ELDANOR.Data.XmlConversionModels;
using static FenvoRo.Global_asax;

namespace FenvoRo.Services
{
    [Serializable]
    public class StudentEvent
    {
        public int AdminServer { get; set; }
        public string EventId { get; set; }
        public int SLI_ID { get; set; }

        public List<StudentPause> Pauses { get; set; }
    }

    [Serializable]
    public class StudentPause : StudentEvent
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
