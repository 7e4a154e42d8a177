// Stand-in for the LightSwitch host (Microsoft.LightSwitch.*): the interfaces that the report service
// reads an application's data through, and the details set and dispatcher that the host supplies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.LightSwitch.Details;

namespace Microsoft.LightSwitch {
	public interface IObjectWithDetails {
		IDetails Details { get; }
	}
	public interface IEntityObject : IObjectWithDetails {
	}
	public interface IDataWorkspace : IObjectWithDetails {
	}
	public interface IDataService : IObjectWithDetails {
	}
	public interface IApplication {
		IDataWorkspace CreateDataWorkspace();
		object Details { get; }
	}
	/// <summary>
	/// A value, such as a query, that gives its Result only once it is executed.
	/// </summary>
	public interface IExecutableWithResult {
		void Execute();
		object Result { get; }
	}
}

namespace Microsoft.LightSwitch.Details {
	public interface IDetails {
		IDetailsSet Properties { get; }
	}
	public interface IEntityDetails : IDetails {
	}
	public interface IDetailsSet {
		IEnumerable<IProperty> All();
	}
	public interface IProperty {
		string Name { get; }
		object Value { get; set; }
	}
	/// <summary>
	/// The details that the host gives its generated classes: the owner's public properties.
	/// </summary>
	public class ObjectDetails : IEntityDetails, IDetailsSet {
		readonly object owner;
		public ObjectDetails(object owner) {
			this.owner = owner;
		}
		public IDetailsSet Properties {
			get { return this; }
		}
		public IEnumerable<IProperty> All() {
			return owner.GetType().GetProperties().Select(info => (IProperty)new ObjectProperty(owner, info));
		}
		class ObjectProperty : IProperty {
			readonly object owner;
			readonly PropertyInfo info;
			public ObjectProperty(object owner, PropertyInfo info) {
				this.owner = owner;
				this.info = info;
			}
			public string Name {
				get { return info.Name; }
			}
			public object Value {
				get { return info.GetValue(owner, null); }
				set { info.SetValue(owner, value, null); }
			}
		}
	}
}

namespace Microsoft.LightSwitch.Framework.Server {
	public static class ServerApplicationProvider {
		/// <summary>
		/// The running application; the host sets it.
		/// </summary>
		public static IApplication Current { get; set; }
	}
}

namespace Microsoft.LightSwitch.Threading {
	public interface IDispatcherObject {
		Dispatcher Dispatcher { get; }
	}
	public class Dispatcher {
		/// <summary>
		/// Runs the action and returns when it is done; its exception is passed on.
		/// </summary>
		public void Invoke(Action action) {
			action();
		}
	}
}
