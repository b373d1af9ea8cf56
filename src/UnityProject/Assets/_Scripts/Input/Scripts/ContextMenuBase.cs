/*
 * Drives an entity's context menu, which LateUpdate repositions every frame. Init collects button
 * configs from the entity's modules, sorts them by priority and hands them to the list provider.
 * It then places the menu at the entity's centre cell or at the ground point under the mouse. When
 * UseOverlay is true, Init moves the entity's renderers onto the PlacementArrows layer, and DeInit
 * moves them back. HideAndDestroy disposes the registered subscriptions, runs DeInit and destroys
 * the menu object, so Init must run first for the layer restore to have a saved layer.
 */
using UnityEngine;

using UnityColor = UnityEngine.Color;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.ContextMenu;


using GalsaNia.Quatatia.DataBinding;

using GalsaNia.Core.Messages;

using System.Collections.Generic;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class ContextMenuBase : MoveToGameObject, IViewModel
	{
		protected GameEntity _entity;

		public GameEntity Entity
		{
			get { return _entity; }
			set { _entity = value; }
		}
		public ContextMenuManager Manager{ get; set; }

		private List< MessageSubscriptionToken > _tokens;

		public Helper.ListConfig ListConfig;
		private Helper.ListProvider< ContextMenuButtonConfig, ContextMenuButton > _listContentProvider;

		public virtual bool UseOverlay
		{
			get { return true; }
		}

		protected virtual bool FocusCenterCell
		{
			get { return true; }
		}

		public IContextMenuConfig Config { get; set; }

		private int _oldLayer;
		private int _contextMenuLayer;

		protected override void OnAwake()
		{
			base.OnAwake();
			_contextMenuLayer = LayerMask.NameToLayer( "PlacementArrows" );
		}

		protected void Close()
		{
			this.Manager.Hide();
		}

		private void LateUpdate()
		{
			UpdatePosition();
		}

		public virtual void Init()
		{
			if( ListConfig != null )
			{
				if( _listContentProvider == null )
				{
					// The provider is created once and reused, so calling Init again only replaces
					// its data.
					_listContentProvider = new Helper.ListProvider<ContextMenuButtonConfig, ContextMenuButton>( ListConfig )
					{
						UpdateDelegate = UpdateButton
					};
				}

				var handlers = Entity.GetModules< Park.EntityModules.IContextMenuButtonHandler >();
				foreach( var moduleHandler in handlers )
				{
					// Every handler is notified before any provider is asked for configs, so
					// handlers can change what the providers return.
					moduleHandler.OnContextMenuButtonsPrepare();
				}

				var configProviders = Entity.GetModules< Park.EntityModules.IContextMenuButtonProvider >();
				{
					var configs = new List< ContextMenuButtonConfig >();
					foreach( var configProvider in configProviders )
					{
						configs.AddRange( configProvider.GetButtonConfig() );
					}

					configs.Sort( CompareButtons );

					_listContentProvider.UpdateData( configs );
				}
			}

			if( FocusCenterCell )
			{
				this.WorldPosition = Entity.Spatial.CenterCell.ToWorldPos();
			}
			else
			{
				var ray = Camera.main.ScreenPointToRay( UnityEngine.Input.mousePosition );
				// Intersects the mouse ray with the y = 0 plane; for example, an origin at y = 10
				// and a direction y of -0.5 give a distance of 20.
				var dist = ( -ray.origin.y / ray.direction.y );

				this.WorldPosition = ray.GetPoint( dist );
			}

			var ringLayout = GetComponentInChildren< GalsaNia.Scripts.Layout.RingLayoutGroup >();

			if( ringLayout != null )
			{
				ringLayout.AnimateChildren = true;
			}

			if( UseOverlay )
			{
				var obj = ( Entity.Renderer as MeshRenderModule ).PrefabInstance;
				// Only renderers that share the root object's layer are moved, and that layer is
				// saved for DeInit.
				_oldLayer = obj.layer;
				var renderers = obj.GetComponentsInChildren< Renderer >();
				foreach( var render in renderers )
				{
					if( render.gameObject.layer == _oldLayer )
					{
						render.gameObject.layer = _contextMenuLayer;
					}
				}
			}
		}

		private void UpdateButton( ContextMenuButton vm, ContextMenuButtonConfig data )
		{
			vm.Config = data;
		}

		/// <summary>
		/// Deinit this instance.
		/// 
		/// May be implemented by an derived class to add logic at disabling/destruction
		/// This is called directly before this instance will be destroyed
		/// </summary>
		protected virtual void DeInit()
		{
			// Renderers found on the context menu layer are put back on the saved layer. This step
			// is skipped when the entity no longer has a renderer.
			if( UseOverlay && Entity.Renderer != null )
			{
				var obj = ( Entity.Renderer as MeshRenderModule ).PrefabInstance;
				var renderers = obj.GetComponentsInChildren< Renderer >();
				foreach( var render in renderers )
				{
					if( render.gameObject.layer == _contextMenuLayer )
					{
						render.gameObject.layer = _oldLayer;
					}
				}
			}
		}

		protected void AddSubscribtionForCleanup( MessageSubscriptionToken token )
		{
			if( _tokens == null )
			{
				_tokens = new List< MessageSubscriptionToken >();
			}
			_tokens.Add( token );
		}

		public virtual void SetContextMenuVisibility( bool visible )
		{
			this.gameObject.SetActive( visible );
		}

		/// <summary>
		/// Subscriptions registered through AddSubscribtionForCleanup are disposed and the list is
		/// cleared before DeInit runs and the object is destroyed.
		/// </summary>
		public virtual void HideAndDestroy()
		{
			if( _tokens != null )
			{
				foreach( var token in _tokens )
				{
					token.Dispose();
				}
				_tokens.Clear();
			}

			DeInit();
			Destroy( this.gameObject );
		}

		private int CompareButtons( ContextMenuButtonConfig a, ContextMenuButtonConfig b )
		{
			// Nulls sort before all configs, and the rest sort by ascending Priority. The
			// difference is reduced to -1, 0 or 1.
			if( a == null )
			{
				return b != null ? -1 : 0;
			}
			else if( b == null )
			{
				return 1;
			}

			var value = a.Priority - b.Priority;
			return ( value == 0 ) ? 0 : ( value < 0 ? -1 : 1 );
		}
	}
}
