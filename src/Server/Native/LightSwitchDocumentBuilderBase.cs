/*
 * Provides the shared steps of a LightSwitch document build. These are a per-thread flag marking
 * the build thread, an HTTP context rebuilt around the current user, a domain service created with
 * a query context, and a dispatch of the base build onto the application's dispatcher. Derived
 * builders call these from Build, and DataSupplier reads the flag to decide whether to fill data.
 */
using System;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.Service.Common;
using DevExpress.XtraReports.UI;
using Microsoft.LightSwitch.Framework;
using Microsoft.LightSwitch.Framework.Server;
using Microsoft.LightSwitch.Threading;
using System.ServiceModel.DomainServices.Server;
using System.Xml.Serialization;
using System.IO;

namespace DevExpress.XtraReports.LightSwitch.Server.Native
{
    internal abstract class LightSwitchDocumentBuilderBase : DocumentBuilder
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, so the flag is true only on threads that
        /// ran the dispatched lambda; nothing here resets it.
        /// </summary>
        [ThreadStatic]
        static volatile bool inBuildThreadContext;

        public static bool InBuildThreadContext
        {
            get { return inBuildThreadContext; }
        }

        public LightSwitchDocumentBuilderBase(
            DocumentId documentId, XtraReport report, PageData pageData)
            : base(documentId, report, pageData) { }

        protected void SetUpHttpContext()
        {
            // The user is read before the context is replaced so the new context keeps the same
            // identity; this needs an existing HttpContext.Current.
            var oldUser = System.Web.HttpContext.Current.User;
            // A SimpleWorkerRequest with a placeholder page and TextWriter.Null gives a minimal
            // context whose output is discarded.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest(
                "dummy.aspx", null, TextWriter.Null))
            {
                User = oldUser
            };
        }

        protected void DispatchToBuildThread()
        {
            ((IDispatcherObject)ServerApplicationProvider.Current.Details).Dispatcher.Invoke(() =>
            {
                inBuildThreadContext = true;
                base.Build();
            });
        }

        protected DomainService CreateDomainService(Type serviceType)
        {
            return DomainService.Factory.CreateDomainService(
                    serviceType,
                    new DomainServiceContext(new NullServiceProvider(), DomainOperationType.Query)
                );
        }

        /// <summary>
        /// Returns null for every service type, so the domain service context offers no services.
        /// </summary>
        class NullServiceProvider : IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                return null;
            }
        }
    }
}
