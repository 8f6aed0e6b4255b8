using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Timeline
    {
        public static Task<List<LogTimeline>> GetUserTimeline(TimelineSearchModel search)
        {
            throw new NotImplementedException();
        }
    }
}
