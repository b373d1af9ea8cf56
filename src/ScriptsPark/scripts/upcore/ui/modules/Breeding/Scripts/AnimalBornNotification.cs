/*
 * Popup shown when a baby animal is born. ProcessData keeps the animal from the notification data.
 * Init then plays the birth sound, renders the animal's baby form with a happy animation, and
 * fills in its level and a translated headline naming the animal product.
 */
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Scripts.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
	public class AnimalBornNotification : AbstractNotification<AnimalBornNotificationData>
	{
		public UIGameEntityView EntityView;
		public Text Level;
		public Text OverheadText;
		
		AnimalDataProvider _animal;

		protected override void ProcessData (AnimalBornNotificationData data)
		{
			// Init reads this field, so the data has to be processed before Init runs.
			_animal = data.Animal;
		}

		protected override void Init() {
			base.Init ();
			_serviceLocator.GetService<ISoundManager>().PlaySound("animal_baby_born");
			// The baby is rendered as a new game object from the template id with the "baby"
			// variant.
			EntityView.GameEntity = UIGameEntityRenderer.CreateGameObject(GameEntityTypeZoo.ANIMALS, _animal.Template.Id, "baby");
			EntityView.GameEntity.GetModule<AnimationModule>().PlayAnimation("default_happy");
			Level.text = _animal.Data.Level.ToString();
			OverheadText.text = Loca.Get ("text_animal_born", "animalName", ProductUtils.GetTranslation("product_" + _animal.Template.Id));
		}
	}

	public class AnimalBornNotificationData : BaseNotificationData
	{
		public override PopupPriority Priority {
			get {
				return PopupPriority.PRIORITY_NORMAL;
			}
		}

		public override WindowMode WindowMode {
			get {
				return WindowMode.ShowOverlay;
			}
		}

		public AnimalDataProvider Animal {
			get;
			set;
		}
			
		public override bool Equals (INotificationData other)
		{
			// Never reports equality with other notification data, so no two birth popups are
			// treated as the same.
			return false;
		}
	}
}
