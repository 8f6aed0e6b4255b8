using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ValbeDex.Helpers.Filters
{
    /// <summary>
    /// ExcludeFilterProvider wraps the registered filter providers
    /// and removes the action filters whose types are named
    /// in an ExcludeFilterAttribute on the controller or action.
    /// 
    /// Here we have LoginFilterAttribute and other actionfilterattribute classes which need to
    /// be excluded o few actions in our controllers. 
    /// </summary>
    public class ExcludeFilterProvider : IFilterProvider
    {
        FilterProviderCollection filterProviders;

        /// <summary>
        /// Constructor
        /// Initialize the FilterProviderCollection
        ///     with the given filter providers
        /// </summary>
        /// <param name="filters">
        ///   List of IFilterProvider
        ///   which has been registered in global.asax
        /// </param>
        public ExcludeFilterProvider(IFilterProvider[] filters)
        {
            // Only the providers passed in here are consulted, so providers registered after this
            // point are not wrapped.
            filterProviders = new FilterProviderCollection(filters);
        }

        /// <summary>
        /// Here the initially registered ActionFilterAttribute is stored in collection filters and
        /// then the ExcludeFilterAttribute-namespace attributes are selected using LINQ
        /// and all the attribute that need to be removed are added in collection filterTypesToRemove
        /// </summary>
        /// <param name="controllerContext">
        /// ControllerContext object for controller of current action
        /// </param>
        /// <param name="actionDescriptor">
        /// ActionDescriptor object for current action which refers to
        /// System.Web.Mvc.ControllerActionDescriptor https://msdn.microsoft.com/en-en/library/system.web.mvc.controlleractiondescriptor(v=vs.118).aspx
        /// </param>
        public IEnumerable<Filter> GetFilters(ControllerContext controllerContext
            , ActionDescriptor actionDescriptor)
        {
            // ToArray runs the wrapped providers once, so the two Where passes below scan the same
            // filters without asking the providers again.
            Filter[] filters = filterProviders.GetFilters(controllerContext, actionDescriptor).ToArray();

            IEnumerable<ExcludeFilterAttribute> removeAttributes =
                filters.Where(f => f.Instance is ExcludeFilterAttribute)
                .Select(f => f.Instance as ExcludeFilterAttribute);

            List<Type> filterTypesToRemove = new List<Type>();

            foreach (var item in removeAttributes)
            {
                filterTypesToRemove.Add(item.FilterType);
            }


            // Types are matched exactly by GetType, so a subclass of a named filter type is kept.
            // The ExcludeFilterAttribute filters are also kept, and a type named twice just
            // repeats in the list with no effect.
            IEnumerable<Filter> filtersToKeep =
                filters.Where(filter => filterTypesToRemove.Contains(filter.Instance.GetType()) == false);

            return filtersToKeep;
        }
    }
}
