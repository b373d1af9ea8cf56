/*
 * Plays or pauses a particle system depending on whether a sphere of cullingRadius, fixed at this
 * object's position at Start, is visible to the main camera. The CullingGroup is disposed when the
 * object is destroyed.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	public class CustomParticleCulling : MonoBehaviour { 
		
		public ParticleSystem target;

		private CullingGroup m_CullingGroup;
		
		public float cullingRadius = 10;
		
		void Start()
		{
			m_CullingGroup = new CullingGroup();
			m_CullingGroup.targetCamera = Camera.main;
			
			// Later movement or radius changes are not applied to this sphere.
			m_CullingGroup.SetBoundingSpheres(new BoundingSphere[] { new BoundingSphere(transform.position, cullingRadius) });
			m_CullingGroup.SetBoundingSphereCount(1);
			m_CullingGroup.onStateChanged += OnStateChanged;
		}
		
		void OnStateChanged(CullingGroupEvent sphere)
		{
			if (sphere.isVisible)
			{
				// Passing true plays child particle systems too.
				target.Play(true);
			}
			else
			{
				target.Pause();
			}
		}
		
		void OnDestroy()
		{
			if( m_CullingGroup != null )
			{
				m_CullingGroup.Dispose();
			}
		}
		
		void OnDrawGizmos()
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere (transform.position, cullingRadius);
		}
	}
}
