using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.LightSwitch.Server;
using Microsoft.LightSwitch;
using Microsoft.LightSwitch.Details;
using Microsoft.LightSwitch.Threading;

namespace LightSwitchApplication {
	/// <summary>
	/// The application as the host runs it: it creates the workspace, and its details hold the dispatcher.
	/// </summary>
	public class Application : IApplication, IDispatcherObject {
		public IDataWorkspace CreateDataWorkspace() {
			return new DataWorkspace();
		}
		public object Details {
			get { return this; }
		}
		public Dispatcher Dispatcher { get; } = new Dispatcher();
	}
	public class DataWorkspace : IDataWorkspace {
		public ApplicationData ApplicationData { get; } = new ApplicationData();
		public IDetails Details {
			get { return new ObjectDetails(this); }
		}
	}
	public class Customer {
		public string Name { get; set; }
		public string City { get; set; }
	}
	public class ApplicationData : IDataService {
		static readonly Customer[] customers = {
			new Customer { Name = "Anna Berg", City = "Oslo" },
			new Customer { Name = "Jonas Lie", City = "Bergen" },
			new Customer { Name = "Kari Nord", City = "Oslo" },
			new Customer { Name = "Ola Strand", City = "Tromso" },
		};
		public IDetails Details {
			get { return new ObjectDetails(this); }
		}
		/// <summary>
		/// The whole collection, which gives its rows once it is executed.
		/// </summary>
		public IExecutableWithResult Customers {
			get { return new CustomersQuery(); }
		}
		public IEnumerable<Customer> CustomersByCity(string city) {
			return customers.Where(c => c.City == city);
		}
		public Customer CustomerByName(string name) {
			return customers.FirstOrDefault(c => c.Name == name);
		}
		class CustomersQuery : IExecutableWithResult {
			public object Result { get; private set; }
			public void Execute() {
				Result = customers.ToList();
			}
		}
	}
}

namespace LightSwitchApplication.Implementation {
	/// <summary>
	/// The domain service that the host generates for the application's XtraReportsServiceData data source.
	/// </summary>
	public class XtraReportsServiceDataDomainService : XtraReportsService {
	}
}
