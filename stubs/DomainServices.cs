// Stand-in for the RIA Services server types (System.ServiceModel.DomainServices.Server) that a
// LightSwitch host loads domain services with: only what this project calls.
using System;

namespace System.ServiceModel.DomainServices.Server {
	public class DomainService : IDisposable {
		/// <summary>
		/// Creates domain services; the default creates the type and initializes it with the context.
		/// </summary>
		public static DomainServiceFactory Factory { get; set; } = new DomainServiceFactory();
		public DomainServiceContext ServiceContext { get; private set; }
		public virtual void Initialize(DomainServiceContext context) {
			ServiceContext = context;
		}
		public virtual void Dispose() {
		}
	}
	public class DomainServiceFactory {
		public virtual DomainService CreateDomainService(Type domainServiceType, DomainServiceContext context) {
			DomainService service = (DomainService)Activator.CreateInstance(domainServiceType);
			service.Initialize(context);
			return service;
		}
	}
	public class DomainServiceContext {
		public DomainServiceContext(IServiceProvider serviceProvider, DomainOperationType operationType) {
			ServiceProvider = serviceProvider;
			OperationType = operationType;
		}
		public IServiceProvider ServiceProvider { get; private set; }
		public DomainOperationType OperationType { get; private set; }
	}
	public enum DomainOperationType {
		Query
	}
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class QueryAttribute : Attribute {
		public bool IsDefault { get; set; }
	}
}
