// Stand-in for the NuGet packages DataTables.AspNet.Core and DataTables.AspNet.Mvc5 (not served here):
// only the members the controllers use, a model binder for the DataTables request fields,
// and the JSON result {draw, recordsTotal, recordsFiltered, data[, error]} with camelCase data.
using System.Collections.Generic;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DataTables.AspNet.Core
{
    public enum SortDirection { Ascending = 0, Descending = 1 }

    public interface ISearch { string Value { get; } }
    public interface ISort { SortDirection Direction { get; } }
    public interface IColumn { string Field { get; } string Name { get; } ISort Sort { get; } }

    public interface IDataTablesRequest
    {
        int Draw { get; }
        int Start { get; }
        int Length { get; }
        ISearch Search { get; }
        IEnumerable<IColumn> Columns { get; }
    }
}

namespace DataTables.AspNet.Mvc5
{
    using DataTables.AspNet.Core;

    public static class Configuration
    {
        public static void RegisterDataTables()
        {
            ModelBinders.Binders[typeof(IDataTablesRequest)] = new DataTablesModelBinder();
        }
    }

    internal class Search : ISearch { public string Value { get; set; } }
    internal class Sort : ISort { public SortDirection Direction { get; set; } }
    internal class Column : IColumn
    {
        public string Field { get; set; }
        public string Name { get; set; }
        public ISort Sort { get; set; }
    }

    internal class DataTablesRequest : IDataTablesRequest
    {
        public int Draw { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
        public ISearch Search { get; set; }
        public IEnumerable<IColumn> Columns { get; set; }
    }

    /// <summary>Builds an IDataTablesRequest from the form or query string.</summary>
    public class DataTablesModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var request = controllerContext.HttpContext.Request;
            System.Func<string, string> get = key => request.Form[key] ?? request.QueryString[key];
            System.Func<string, int> getInt = key => int.TryParse(get(key), out var n) ? n : 0;

            var columns = new List<Column>();
            for (int i = 0; get("columns[" + i + "][data]") != null || get("columns[" + i + "][name]") != null; i++)
                columns.Add(new Column { Field = get("columns[" + i + "][data]"), Name = get("columns[" + i + "][name]") });

            for (int i = 0; get("order[" + i + "][column]") != null; i++)
            {
                int index = getInt("order[" + i + "][column]");
                if (index < 0 || index >= columns.Count || columns[index].Sort != null) continue;
                bool desc = string.Equals(get("order[" + i + "][dir]"), "desc", System.StringComparison.OrdinalIgnoreCase);
                columns[index].Sort = new Sort { Direction = desc ? SortDirection.Descending : SortDirection.Ascending };
            }

            return new DataTablesRequest
            {
                Draw = getInt("draw"),
                Start = getInt("start"),
                Length = getInt("length"),
                Search = new Search { Value = get("search[value]") ?? "" },
                Columns = columns
            };
        }
    }

    public class DataTablesResponse
    {
        public int Draw { get; private set; }
        public int TotalRecords { get; private set; }
        public int TotalRecordsFiltered { get; private set; }
        public object Data { get; private set; }
        public string Error { get; private set; }

        public static DataTablesResponse Create(IDataTablesRequest request, string errorMessage)
        {
            return new DataTablesResponse { Draw = request == null ? 0 : request.Draw, Error = errorMessage };
        }

        public static DataTablesResponse Create(IDataTablesRequest request, int totalRecords, int totalRecordsFiltered, object data)
        {
            return new DataTablesResponse
            {
                Draw = request == null ? 0 : request.Draw,
                TotalRecords = totalRecords,
                TotalRecordsFiltered = totalRecordsFiltered,
                Data = data
            };
        }

        public override string ToString()
        {
            var body = new Dictionary<string, object>
            {
                ["draw"] = Draw,
                ["recordsTotal"] = TotalRecords,
                ["recordsFiltered"] = TotalRecordsFiltered,
                ["data"] = Data ?? new object[0]
            };
            if (!string.IsNullOrEmpty(Error)) body["error"] = Error;
            var settings = new JsonSerializerSettings
            {
                // keys written above stay as they are; property names of the data rows become camelCase
                ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
            return JsonConvert.SerializeObject(body, settings);
        }
    }

    public class DataTablesJsonResult : JsonResult
    {
        public DataTablesJsonResult(DataTablesResponse response, JsonRequestBehavior behavior)
        {
            Data = response;
            JsonRequestBehavior = behavior;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            var http = context.HttpContext;
            if (JsonRequestBehavior == JsonRequestBehavior.DenyGet && http.Request.HttpMethod == "GET")
                throw new System.InvalidOperationException("GET is not allowed for this DataTables request.");
            http.Response.ContentType = "application/json";
            http.Response.Write(Data == null ? "{}" : Data.ToString());
        }
    }
}
