/*
 * An address text with its ID, a nullable creation time and a numeric ticks companion.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class ProfileAddress
    {
        public DateTime? dateCreated { get; set; }
        public long dateCreatedTicks { get; set; }
        public int addressID { get; set; }
        public string address { get; set; }
    }
}
