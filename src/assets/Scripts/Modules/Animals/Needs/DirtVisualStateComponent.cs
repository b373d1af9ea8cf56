/*
 * Shows dirt patches on an enclosure according to the visual binding's state flags. When the Care
 * flag changes, or whenever Rotated is set, the spawned patches are returned to the game object
 * pool. If the enclosure is still dirty, fresh patches are then spawned from the care module's
 * simple and heavy dirt cells. Each instance comes from the pool, is parented here, placed on its
 * cell, turned by a random quarter turn and initialised with the care module.
 */
using System.Collections.Generic;

using UnityEngine;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Resource;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care {

	public class DirtVisualStateComponent : MonoBehaviour, IVisualStateComponent {

		public GameObject SimpleDirtPrefab;
		public GameObject HeavyDirtPrefab;

		bool _dirty;
		List<GameObject> _spawnedDirt;

		public void UpdateVisibility(IVisualGameEntityBinding entityBinding) {
			bool dirty = entityBinding.HasStateFlag("Care");
			bool rotated = entityBinding.HasStateFlag("Rotated");
			// Rotated forces a respawn even when dirtiness has not changed, so the patches are
			// rebuilt from the cells GetDirt returns.
			if(dirty != _dirty || rotated) {
				_dirty = dirty;
				// Clearing first keeps a rotated, still-dirty enclosure from doubling its patches;
				// when the enclosure is not dirty, the second RemoveDirt finds an empty list.
				if(rotated) {
					RemoveDirt();
				}
				if(_dirty) {
					SpawnDirt(entityBinding);
				} else {
					RemoveDirt();
				}
			}
		}

		void SpawnDirt(IVisualGameEntityBinding entityBinding) {
			if(_spawnedDirt == null) {
				_spawnedDirt = new List<GameObject>();
			}
			DirtInfo dirt = entityBinding.Entity.GetModule<EnclosureNeedCareModule>().GetDirt();
			foreach(GalsaNia.Core.Game.Cell cell in dirt.SimpleDirt) {
				InstantiateDirt(SimpleDirtPrefab, cell, entityBinding);
			}
			foreach(GalsaNia.Core.Game.Cell cell in dirt.HeavyDirt) {
				InstantiateDirt(HeavyDirtPrefab, cell, entityBinding);
			}
		}

		void InstantiateDirt(GameObject prefab, GalsaNia.Core.Game.Cell cell, IVisualGameEntityBinding entityBinding) {
			IGameObjectPool pool = ServiceLocator.Instance.GetService<IGameObjectPool>();
			GameObject instance = pool.GetPrefabInstance(prefab);
			instance.transform.SetParent(transform);
			instance.transform.position = CellExtensions.ToWorldPos(cell);
			// The int overload of Random.Range excludes 3, so the yaw is 0, 90 or 180 degrees.
			instance.transform.rotation = Quaternion.Euler(0f, Random.Range(0, 3) * 90f, 0f);
			instance.GetComponentInChildren<DirtComponent>().Init(entityBinding.Entity.GetModule<EnclosureNeedCareModule>());
			_spawnedDirt.Add(instance);
		}

		void RemoveDirt() {
			if(_spawnedDirt == null) {
				return;
			}
			IGameObjectPool pool = ServiceLocator.Instance.GetService<IGameObjectPool>();
			foreach(GameObject instance in _spawnedDirt) {
				pool.ReturnPrefabInstanceToPool(instance);
			}
			_spawnedDirt.Clear();
		}
	}
}
