/*
 * Request tied to a profile, holding nullable start and end dates, a note, an amount, a payment
 * flag and a status given by both ID and name. It also carries the requester's e-mail, first and
 * last names, and the TotalRecords value on each row.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class FeatureRequest
    {
        public int TotalRecords { get; set; }
        public int featureRequestID { get; set; }
        public int profileID { get; set; }
        public string displayTitle { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public string note { get; set; }
        public decimal amount { get; set; }
        public int statusID { get; set; }
        public bool payed { get; set; }
        public string email { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string status { get; set; }
    }
}
