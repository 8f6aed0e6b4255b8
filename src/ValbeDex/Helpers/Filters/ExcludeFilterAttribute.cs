using System;
using System.Web.Mvc;

namespace ValbeDex.Helpers.Filters
{
    /// <summary>Names a filter type that ExcludeFilterProvider removes for the marked controller or action.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class ExcludeFilterAttribute : FilterAttribute
    {
        public ExcludeFilterAttribute(Type filterType)
        {
            FilterType = filterType;
        }

        public Type FilterType { get; private set; }
    }
}
