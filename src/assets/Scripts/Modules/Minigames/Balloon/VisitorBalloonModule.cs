/*
 * Makes a spawned child a target for balloon drops. OnRendererInit gives the child's prefab an
 * enlarged box collider on the MiniGames layer, which BalloonInputMode raycasts against, and
 * attaches a crying effect. HandleDrop removes both, queues the balloon animation, and sets
 * BalloonReceived. That flag ends WaitForBalloonJob and makes MayDrop refuse further balloons.
 * HandleDrop then publishes BalloonReceivedMessage for BalloonGame.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon
{
	public class VisitorBalloonModule : IGameEntityModule, IRenderListenerModule, IEntityDropHandler
	{
		private IMessageBus _bus;

		private BoxCollider _collider;

		public VisitorBalloonModule(IMessageBus bus)
		{
			_bus = bus;
		}

		public GameEntity Owner { get; set; }

		public bool BalloonReceived { get; private set; }

		public void OnRendererInit()
		{
			_collider = ((MeshRenderModule)Owner.Renderer).PrefabInstance.AddComponent<BoxCollider>();
			// Scales the default collider by 2, 1.5 and 5 on x, y and z, giving a larger hit area.
			_collider.size = new Vector3(_collider.size.x * 2, _collider.size.y * 1.5f, _collider.size.z * 5);
			Owner.GetModule<AttachmentModule>().Attach("CryEffect", "Head");
			((MeshRenderModule)Owner.Renderer).PrefabInstance.SetLayerOnAll(LayerMask.NameToLayer("MiniGames"));

		}

		public void OnRendererDeInit()
		{

		}

		public bool MayDrop(object draggedObject)
		{
			return !BalloonReceived && draggedObject is BalloonProvider;
		}

		public void HandleDrop(object draggedObject)
		{
			Owner.GetModule<AttachmentModule>().Detach("CryEffect", "Head");

			// Removing the collider takes the child out of later raycasts.
			GameObject.Destroy(_collider);

			Owner.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("sad_ts_balloon", "balloon", OnStateChanged), false);

			BalloonReceived = true;
			_bus.Publish( new BalloonReceivedMessage(this, Owner.Spatial.Cell.ToWorldPos(), Owner));
		}

		private void OnStateChanged()
		{
			// Returns without an effect when the module no longer has an owner.
			if (Owner == null) return;

			var effect = new ParticleVisualEffect(Owner.Spatial.CenterCell.ToWorldPos(), Vector3.zero, "BalloonDroppedEffect");
			_bus.Publish(new EffectMessage(this, effect));
		}
	}
}
