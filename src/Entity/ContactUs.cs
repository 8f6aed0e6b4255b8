/*
 * Contact-form message holding the sender's name, e-mail, phone and address, the query text, a
 * status as both ID and name, the reply and a nullable creation time, with TotalRecords on each
 * row.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class ContactUs
    {
        public int contactUsID { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string Address { get; set; }
        public string query { get; set; }
        public int TotalRecords { get; set; }
        public int profileID { get; set; }
        public int statusID { get; set; }
        public string status { get; set; }
        public string reply { get; set; }
        public DateTime? dateCreated { get; set; }
    }
}
