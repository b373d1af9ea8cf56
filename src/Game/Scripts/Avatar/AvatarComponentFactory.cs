/*
 * Builds an avatar entity's render object and gives it its own tinted material. CreateComponent
 * has the base factory create the visual, copies the skinned renderer's shared material, lets the
 * entity's AvatarModule write the equipment colors into the copy, and assigns it back.
 * AttachAvatarPart stitches a gender-specific clothing prefab onto the avatar's bones.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Service;
    using GalsaNia.Scripts.Rendering;
    using GalsaNia.Quatatia.Modules.Animals.Park;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Resource;
    using UnityEngine;

    public class AvatarComponentFactory : AbstractComponentFactory
    {
        public AvatarComponentFactory(IVisualElementFactory factory)
            : base(factory)
        {
            _avatarManager = ServiceLocator.Instance.GetService<IAvatarManager>();
            _gameObjectPool = ServiceLocator.Instance.GetService<IGameObjectPool>();
        }

        private IAvatarManager _avatarManager;
        private IGameObjectPool _gameObjectPool;

        public override void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentRef)
        {
            // The base call is expected to leave the visual as child 0 of gameObject, which the
            // next line reads.
            CreateVisualObject(gameObject, componentRef, entity, componentRef.skin);
            
            var child = gameObject.transform.GetChild(0).gameObject;
            var avatarModule = entity.GetModule<AvatarModule>();
            var rend = child.GetComponentInChildren<SkinnedMeshRenderer>();
            var mat = rend.sharedMaterial;
		    // Copying keeps the per-avatar colors from changing the shared material that every
		    // other renderer using the same asset would also show.
		    mat = new Material(mat);
			avatarModule.UpdateMaterial(mat);
		    rend.material = mat;
        }

        private void AttachAvatarPart(EquipmentDefinition def, GameObject avatarRoot, VOAvatar avatar)
        {
            var stitcher = new Stitcher();

            // Stitch builds new objects that only reference this instance's meshes, so the pooled
            // instance can be handed back right after.
            var skin = _gameObjectPool.GetPrefabInstance(avatar.Gender == Gender.Male ? def.MaleSkin : def.FemaleSkin);

            stitcher.Stitch(skin, avatarRoot);

            _gameObjectPool.ReturnPrefabInstanceToPool(skin);
        }
    }
}
