/*
 * Owns the main park instance, created up front, and at most one friend park instance, and
 * switches the current instance when SwitchToFriendParkMessage or SwitchToOwnParkMessage arrives
 * on the bus. A switch shows the loading screen and runs the Switch coroutine, which waits half a
 * second and disposes any friend instance. It then runs a delegate that sets Current and loads
 * that park. The load callback publishes ParkSwitchedMessage, clears Switching and hides the
 * loading screen. Initialize loads the main park, first waiting for resource preloading when the
 * user is above level 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Quatatia.Park.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Park
{
	class InstanceManager : IInstanceManager, IInitializable
	{
		private readonly IMessageBus _messageBus;
		private readonly ParkService _parkService;
		private readonly IUserManager _userManager;
		private readonly IResourceManager _resources;
		private readonly ICoroutineStarter _coroutineStarter;
		private readonly Instance _own;
		private Instance _friend;
		private Instance _current;
		private bool _switching = false;

		public InstanceManager(IMessageBus messageBus, ParkService parkService, IUserManager userManager, IResourceManager resources, ICoroutineStarter coroutineStarter)
		{
			_messageBus = messageBus;
			_parkService = parkService;
			_userManager = userManager;
			_resources = resources;
			_coroutineStarter = coroutineStarter;
			// CreateParkManager passes userId only to FriendParkManager, so for Main this argument
			// is not forwarded.
			_own = CreateInstance(InstanceType.Main, messageBus, parkService, userManager, "-1");
			_current = _own;
            messageBus.Subscribe<SwitchToFriendParkMessage>(OnSwitchToFriendPark);
            messageBus.Subscribe<SwitchToOwnParkMessage>(OnSwitchToOwnPark);
		}

		public int PriorityNum { get { return 4; } }

		public bool Switching
		{
			get { return _switching; }
		}

		public Instance Main
		{
			get { return _own; }
		}

		public Instance Friend
		{
			get { return _friend; }
		}

		public Instance Current
		{
			get { return _current; }
		}

		public bool IsMain
		{
			// A reference comparison: true only while the main instance is current, unlike IsOwn,
			// which asks the current instance's type.
			get { return _current == _own; }
		}

		public bool IsOwn
		{
			get { return _current.IsOwn; }
		}

		public IEnumerable<Instance> Instances
		{
			get
			{
				if (_own != null)
				{
					yield return _own;
				}
				if (_friend != null)
				{
					yield return _friend;
				}
			}
		}

		Instance CreateInstance(InstanceType type, IMessageBus messageBus, ParkService parkService, IUserManager userManager, string userId)
		{
			// Friend parks get a SilentEntityManager and every other type the regular
			// EntityManager; both use the same message bus.
			IEntityManager entityManager = type == InstanceType.Friend ? (IEntityManager)new SilentEntityManager(messageBus) : new EntityManager(messageBus);
			IParkManager parkManager = CreateParkManager(type, messageBus, parkService, userManager, userId, entityManager);
			Instance instance = new Instance(entityManager, parkManager, type, new PathManager(messageBus));
			return instance;
		}

		private IParkManager CreateParkManager(InstanceType type, IMessageBus messageBus, ParkService parkService, IUserManager userManager, string userId, IEntityManager entityManager)
		{
			switch (type)
			{
				case InstanceType.Main:
					return new Quatatia.Games.Zoo2.ParkManager(messageBus, parkService, entityManager, userManager);
				case InstanceType.Friend:
					return new Quatatia.Games.Zoo2.FriendParkManager(messageBus, parkService, entityManager, userManager, userId);
			}
			// Reached for any InstanceType other than Main or Friend, leaving the Instance with a
			// null park manager.
			return null;
		}

		void StartSwitching(Action switchAction)
		{
			// A request that arrives while a switch is in progress is dropped, not queued;
			// _switching is cleared only by ParkSwitchedCallback or DeInitialize.
			if (!_switching)
			{
				_messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));
				ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(Switch(switchAction));
			}
		}

		IEnumerator Switch(Action switchAction)
		{
			_switching = true;
			_messageBus.Publish(new ParkSwitchStartedMessage(this));
			// The old friend instance is disposed only after this pause, so handlers of
			// ParkSwitchStartedMessage still see it intact.
			yield return new WaitForSeconds(0.5f);
			
			var oldFriend = _friend;
			if(oldFriend != null)
				oldFriend.Dispose();

			_friend = null; //need to do this here as well da quest turn-in refers to friend

			_messageBus.Publish(new ParkSwitchingMessage(this));
			switchAction();
		}

         private void OnSwitchToOwnPark(SwitchToOwnParkMessage m)
		{

            StartSwitching(delegate ()
            {
                _current = _own;
                ServiceLocator.Instance.GetService<IExtensionManager>().SetPark(_current.ParkManager.ParkData);
                // By the time this lambda runs, Switch has already set _friend to null, so the
                // ParkSwitchedMessage reports a null Old instance.
                _current.ParkManager.Load(() => ParkSwitchedCallback(_friend, _own, m.Callback));

                // The friends window appears after the message's FriendsWindowDelay seconds, on a
                // separate coroutine that does not wait for the park load.
                _coroutineStarter.StartCoroutine(WaitAndShowFriends(m.FriendsWindowDelay));
            });
        }


		void UpdateUniques()
		{
		}

		IEnumerator WaitAndShowFriends(float delay)
		{
			yield return new WaitForSeconds(delay);
			_messageBus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.ShowOverlay));
        }

		private void OnSwitchToFriendPark(SwitchToFriendParkMessage m)
		{
			StartSwitching(delegate()
			{
				// A new friend instance is built on every switch, even for the same user, because
				// Switch has disposed the previous one.
				var friend = CreateInstance(InstanceType.Friend, _messageBus, _parkService, _userManager, m.UserId);
				_friend = friend;
				_current = _friend;
				// Old is always reported as the main instance here, even when switching from one
				// friend park to another.
				_friend.ParkManager.Load(()=> ParkSwitchedCallback(_own, _friend, m.Callback));

			});
        }

		void ParkSwitchedCallback(Instance old, Instance @new, Action callback = null)
		{
			UpdateUniques();
			Resources.UnloadUnusedAssets();
			// The caller's callback runs before ParkSwitchedMessage is published, and _switching
			// stays true while that message's handlers run, so they still see Switching as true.
			if (callback != null)
				callback();
			_messageBus.Publish(new ParkSwitchedMessage(old, @new, this, false));
			_switching = false;
			_messageBus.Publish(new ResetCameraMessage(this));
			_messageBus.Publish(new HideLoadingScreenMessage(this));
        }

		void InitializedCallback()
		{
            _messageBus.Publish(new HideLoadingScreenMessage(this));
            UpdateUniques();
		}

		public bool IsInitialized
		{
			// Reflects only the main park; a friend park's load state is not considered.
			get { return _own.ParkManager.IsInitialized; }
		}

		public void Initialize()
		{
			// Users at level 1 or below skip the wait and load at once, even if preloading has not
			// finished.
			if (!_resources.IsPreloadDone && _userManager.User.CurrentLevel > 1)
				_coroutineStarter.StartCoroutine(WaitForResourcesToLoad());
			else
				InitializeMainPark();
		}

		IEnumerator WaitForResourcesToLoad()
		{
			// Polls once per frame until preloading reports done; there is no timeout.
			while (!_resources.IsPreloadDone)
				yield return null;

			InitializeMainPark();
		}

		void InitializeMainPark()
		{
			Resources.UnloadUnusedAssets();
			_own.ParkManager.Load(InitializedCallback);
		}

		public void DeInitialize()
		{
			// The main instance is deinitialized but kept for reuse, while any friend instance is
			// disposed and dropped.
			_own.ParkManager.DeInitialize();
			if (_friend != null)
			{
				_friend.Dispose();
				_friend = null;
			}

			_current = _own;
			_switching = false;
		}
	}
}
