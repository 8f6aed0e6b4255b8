/*
 * One activity log entry for a profile: name, description, client IP address and machine
 * signature, a nullable creation time, and the TotalRecords value on each row.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class LogTimeline
    {
        public int TotalRecords { get; set; }
        public int logTimelineID { get; set; }
        public int profileID { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string IPAddress { get; set; }
        public string machineSignature { get; set; }
        public DateTime? dateCreated { get; set; }
    }
}
