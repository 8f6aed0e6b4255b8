/*
 * One registration status entry: status ID and name, with a nullable date and a ticks companion.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class RegistrationHistory
    {
        public DateTime? statusDate { get; set; }
        public long statusDateTicks { get; set; }
        public int registrationStatusID { get; set; }
        public string name { get; set; }
    }
}
