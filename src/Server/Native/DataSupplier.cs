/*
 * Supplies report data on request. A handler runs only on a report build thread. It resolves a
 * named LightSwitch data service from a new data workspace, then reads a named collection or
 * invokes a named query with the report's parameter values. Any executable result is run, and the
 * outcome is handed to the report as a list.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;
using DevExpress.XtraReports.Parameters;
using System.Collections.Generic;
using DevExpress.Data.Browsing;
using Microsoft.LightSwitch;
using Microsoft.LightSwitch.Framework.Server;

namespace DevExpress.XtraReports.LightSwitch.Server.Native
{
    public static class DataSupplier
    {
        public static void FillDataSource(object sender, FillDataSourceEventArgs e)
        {
            // The flag is set only inside DispatchToBuildThread, so requests raised outside a
            // report build leave e.List unset.
            if (!LightSwitchDocumentBuilderBase.InBuildThreadContext)
            {
                return;
            }
            
            var source = GetDataSource(e.DataSourceName, e.CollectionName, e.IsQuery, e.Parameters);
            // A query or collection can come back as an executable object, and Execute must run
            // before Result holds the data.
            var executable = source as IExecutableWithResult;
            if (executable != null)
            {
                executable.Execute();
                source = executable.Result;
            }
            e.List = FakedListCreator.CreateFakedList(source);
        }

        private static object GetDataSource(string dataSourceName, string collectionName, bool isQuery, ReadOnlyCollection<Parameter> parameters)
        {
            IApplication application = ServerApplicationProvider.Current;
            // Each call creates its own workspace, so fill requests share no loaded data.
            IDataWorkspace dataWorkspace = application.CreateDataWorkspace();
            var dataSource = DetailObjectHelper.GetProperty<IDataWorkspace, IDataService>(dataWorkspace, obj => obj.Details.Properties, dataSourceName);
            if (isQuery)
            {
                var method = dataSource.GetType().GetMethod(collectionName);
                // Parameter values are passed by position in collection order, so they must match
                // the query method's signature.
                var result = method.Invoke(dataSource, Array.ConvertAll(parameters.ToArray(), x => x.Value));
                // A single-entity result is wrapped in a one-element array so the report still
                // gets an enumerable; for example, a query returning one customer yields
                // object[1].
                return (result as IEnumerable) == null ? new object[] { result } : result;
            }
            else
            {
                return DetailObjectHelper.GetProperty<IDataService, object>(dataSource, obj => obj.Details.Properties, collectionName);
            }
        }
    }
}
