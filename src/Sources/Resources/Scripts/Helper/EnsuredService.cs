using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Helper
{
	/// <summary>
	/// Provides a service as property, grabs the service if not initially provided.
	/// </summary>
	public class EnsuredService<T> : IEnsuredService where T : class
	{
		private T _service; 

		public EnsuredService()
		{ 
		}

		public T Service
		{
			get
			{
				// A null lookup is not cached, so each access retries until the service is
				// registered.
				if (_service == null && ServiceLocator.Instance != null)
					_service = ServiceLocator.Instance.GetService<T>();
				return _service;
			}
		}

		/// <summary>
		/// Reading Ensured triggers the lookup as well.
		/// </summary>
		public bool Ensured {
			get {
				return (Service != null);
			}
		}
	}
}
