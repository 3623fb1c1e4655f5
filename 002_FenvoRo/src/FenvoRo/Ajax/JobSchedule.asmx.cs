/*
 * Plain data holders for job runs and their logs, with each property backed by a private field and
 * no logic in its accessors. JobData describes one run by id, program name, start and end times
 * and an error flag, and JobLog carries a single log text.
 */
using System;
using System.Web;
using System.Web.Script.Services;
using System.Web.Services;


namespace FenvoRo.JobScheduleWebservices
{
    /// <summary>
    /// Holds one job run record with no validation, so RunStart and RunEnd stay at
    /// DateTime.MinValue until they are set.
    /// </summary>
    public class JobData
    {
        private bool HasErrorsField;

        private int IDField;

        private string ProgramNameField;

        private System.DateTime RunEndField;

        private System.DateTime RunStartField;

        public bool HasErrors
        {
            get
            {
                return this.HasErrorsField;
            }
            set
            {
                this.HasErrorsField = value;
            }
        }

        public int ID
        {
            get
            {
                return this.IDField;
            }
            set
            {
                this.IDField = value;
            }
        }

        public string ProgramName
        {
            get
            {
                return this.ProgramNameField;
            }
            set
            {
                this.ProgramNameField = value;
            }
        }

        public System.DateTime RunEnd
        {
            get
            {
                return this.RunEndField;
            }
            set
            {
                this.RunEndField = value;
            }
        }

        public System.DateTime RunStart
        {
            get
            {
                return this.RunStartField;
            }
            set
            {
                this.RunStartField = value;
            }
        }


    }
    /// <summary>
    /// LogText reads and writes the field named LogXMLField, so the property name and its backing
    /// field differ.
    /// </summary>
    public class JobLog
    {

        private string LogXMLField;

        public string LogText
        {
            get
            {
                return this.LogXMLField;
            }
            set
            {
                this.LogXMLField = value;
            }

        }
    }
}
