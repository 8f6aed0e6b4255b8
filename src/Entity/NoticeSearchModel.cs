/*
 * Grid search for notifications, narrowed by city, country, group, type and an optional notice
 * date.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class NoticeSearchModel : SearchModel
    {
        public int cityID { get; set; }
        public int countryID { get; set; }
        public int groupID { get; set; }
        public int typeID { get; set; }
        public DateTime? noticeDate { get; set; }
    }
}
