/*
 * Keeps one park visitor entity for each accepted friend. After Initalize subscribes to
 * FriendsChangedMessage, each message spawns or refreshes entities for Accepted friends and
 * removes them for Deleted ones, matching by friend Id. DeInitialize ends the subscription but
 * leaves spawned entities in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.FriendVisitors
{
	public class FriendVisitorManager
	{
		private IMessageBus _bus;

		private MessageSubscriptionToken _token;

		private FriendVisitorFactory _factory;

		private IInstanceManager _instanceManager;

		/// <summary>
		/// Created in Initalize. It holds the entities this manager spawned, matched to friends by
		/// Id.
		/// </summary>
		private List<GameEntity> _friendVisitors;

		public FriendVisitorManager(IMessageBus bus, IFactoryManager factoryManager, IInstanceManager instanceManager)
		{
			_bus = bus;
			_factory = factoryManager.GetFactory<FriendVisitorFactory>();
			_instanceManager = instanceManager;
		}

		public void Initalize()
		{
			_token = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);
			_friendVisitors = new List<GameEntity>();
		}

		private void OnFriendsChanged(FriendsChangedMessage msg)
		{
			using (IEnumerator<IFriend> enumerator = msg.Friends.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IFriend current = enumerator.Current;
                    // The state comes from the relation for this friend's Id. States other than
                    // Accepted and Deleted leave any entity as it is.
                    FriendState currentState = current.Relation.GetCurrentState(current.Id);
					switch (currentState)
					{
					case FriendState.Accepted:
						SpawnOrUpdateFriend(current);
						break;
					case FriendState.Deleted:
					{
						GameEntity gameEntity = _friendVisitors.Find((GameEntity e) => e.GetModule<FriendVisitorDataProvider>().Data.Friend.Id.Equals(current.Id));
						if (gameEntity != null)
						{
							// The entity is removed from the main instance's entity manager and
							// from the list. A deleted friend with no entity is skipped.
							_instanceManager.Main.EntityManager.RemoveEntity(gameEntity);
							_friendVisitors.Remove(gameEntity);
						}
						break;
					}
					}
				}
			}
		}

		private void SpawnOrUpdateFriend(IFriend friend)
		{
			GameEntity gameEntity = _friendVisitors.FirstOrDefault((GameEntity e) => e.GetModule<FriendVisitorDataProvider>().Data.Friend.Id == friend.Id);
			if (gameEntity != null)
			{
				// An existing entity just gets the new friend object, so a repeated Accepted state
				// never spawns a second visitor.
				gameEntity.GetModule<FriendVisitorDataProvider>().UpdateFriendData(friend);
				return;
			}
			FriendVisitorData data = new FriendVisitorData
			{
				Mood = 100,
				Friend = friend
			};
			// The template name ends in the lowercased gender: a gender that prints "Male" gives
			// "friend_visitor_male". New visitors start with Mood 100.
			GameEntity newVisitor = _factory.CreateEntity("friend_visitor_" + friend.Avatar.Gender.ToString().ToLower(), data);
			_friendVisitors.Add(newVisitor);
			_instanceManager.Main.EntityManager.AddEntity(newVisitor);
		}

		public void DeInitialize()
		{
			if (_token != null)
			{
				_token.Dispose();
				_token = null;
			}
		}
	}
}
