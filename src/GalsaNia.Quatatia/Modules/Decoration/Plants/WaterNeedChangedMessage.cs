/*
 * A message published when a plant's watering need flips. It carries the new state and the
 * decoration's data provider, and both are fixed when the message is built.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Decoration.Plants {
	public class WaterNeedChangedMessage : MessageBase {

		public WaterNeedChangedMessage(object sender, bool needActive, DecorationDataProvider decoration)
			: base(sender) {
			NeedActive = needActive;
			Decoration = decoration;
		}

		public DecorationDataProvider Decoration {
			get;
			private set;
		}

		public bool NeedActive {
			get;
			private set;
		}
	}
}
