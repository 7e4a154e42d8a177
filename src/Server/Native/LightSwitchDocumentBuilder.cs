/*
 * Builds a report document on the LightSwitch server. It replaces the HTTP context and creates the
 * reports domain service, which it finds by type name among application assemblies. While that
 * service exists, it runs the base build on the LightSwitch dispatcher.
 */
using System;
using System.Reflection;
using System.Linq;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Native;
using System.ServiceModel;
using System.ServiceModel.DomainServices.Server;

namespace DevExpress.XtraReports.LightSwitch.Server.Native
{
    internal class LightSwitchDocumentBuilder : LightSwitchDocumentBuilderBase
    {
        public LightSwitchDocumentBuilder(DocumentId documentId, XtraReport report, PageData pageData)
            : base(documentId, report, pageData)
        {
        }

        /// <summary>
        /// Assemblies whose full names start with these prefixes are skipped during type scans; the
        /// trailing comma in "mscorlib," and "System," matches exactly those assembly names.
        /// </summary>
        static readonly string[] excludedAssemblyPrefixes = 
        {
            "mscorlib,", 
            "System.", 
            "System,", 
            "Microsoft.", 
            "DevExpress.",
        };

        public override void Build()
        {
            SetUpHttpContext();
            // The using block disposes the domain service once DispatchToBuildThread returns.
            using (CreateDomainService(GetDomainServiceType()))
            {
                DispatchToBuildThread();
            }
        }
        /// <summary>
        /// First throws InvalidOperationException if no scanned assembly defines the type.
        /// </summary>
        static Type GetDomainServiceType()
        {
            return
                (from assembly in AppDomain.CurrentDomain.GetAssemblies()
                 where excludedAssemblyPrefixes.All(
                     prefix => !assembly.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                 from type in assembly.GetTypes()
                 where type.FullName == LSConstants.XtraReportsDomainServiceTypeName
                 select type).First();
        }
    }
}
