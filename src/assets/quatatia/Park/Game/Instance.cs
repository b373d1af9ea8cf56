/*
 * Groups one park's entity manager, park manager and path manager with an InstanceType, and tears
 * all three down together when disposed. IsOwn is true for every type except Friend.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.PathNetwork;

namespace GalsaNia.Quatatia.Park
{
	public class Instance : IDisposable
	{
		private InstanceType _type;

		[NonSerialized]
		private bool _disposed;

		public Instance(IEntityManager entityManager, IParkManager parkManager, InstanceType type, PathManager pathManager)
		{
			EntityManager = entityManager;
			ParkManager = parkManager;
			PathManager = pathManager;
			_type = type;
		}
		public IEntityManager EntityManager { get; private set; }
		public IParkManager ParkManager { get; private set; }

		public bool IsOwn
		{
			get { return _type != InstanceType.Friend; }
		}

		public InstanceType Type
		{
			get { return _type; }
		}

		public PathManager PathManager { get; private set; }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag makes this run at most once. Only an explicit Dispose deinitializes
		/// the park and path managers and disposes the entity manager; the finalizer path only
		/// marks the instance disposed.
		/// </summary>
		protected virtual void Dispose(bool explicitCall)
		{
			if(_disposed)
				return;

			if (explicitCall)
			{
				ParkManager.DeInitialize();
				PathManager.DeInitialize();
				EntityManager.Dispose();
			}

			_disposed = true;
		}

		~Instance()
		{
			Dispose(false);
		}
	}
}
