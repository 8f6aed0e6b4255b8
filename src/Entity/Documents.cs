/*
 * File name tied to a profile, with a nullable creation time and a numeric ticks companion.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Documents
    {
        public DateTime? dateCreated { get; set; }
        public long dateCreatedTicks { get; set; }
        public int documentID { get; set; }
        public int profileID { get; set; }
        public string fileName { get; set; }
    }
}
