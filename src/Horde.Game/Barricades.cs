/*
 * Builds eight BarricadeDesc presets once, in the static constructor, and exposes each through a
 * public static field. Each preset sets pull and repulsion strength, an inner and outer radius,
 * and a flag mask combined from names given to HordeFlags.Parse. All gathers the eight fields into
 * a new list on each read, in declaration order.
 */
using System;
using System.Collections.Generic;

namespace Horde.Game
{
	public static class BarricadeDescriptions
	{
		public static BarricadeDesc Hardcore;
		public static BarricadeDesc Softcore;
		public static BarricadeDesc StrongSoftcore;
		public static BarricadeDesc NoCollision;
		public static BarricadeDesc Trigger;
		public static BarricadeDesc Burning;
		public static BarricadeDesc Dazed;
		public static BarricadeDesc DestructibleBarricade;

		static BarricadeDescriptions()
		{
			// One local is reused, but each preset gets its own new BarricadeDesc, so the fields
			// never share an instance.
			BarricadeDesc desc;

			desc = new BarricadeDesc("Hardcore");
			desc.PullExponent = 1.0f;
			desc.PullFactor = 1.0f;
			desc.RepulsionFactor = 2.0f;
			desc.InnerRadius = 0.2f;
			desc.OuterRadius = 0.4f;
			// Only this mask ORs a literal bit with the parsed names; the other presets use Parse
			// alone.
			desc.Flags = 1 | HordeFlags.Parse("Impassable");
			Hardcore = desc;

			// PullExponent is set only for Hardcore and the destructible preset, and
			// RepulsionExponent only here; the rest keep whatever BarricadeDesc defaults to.
			desc = new BarricadeDesc("Softcore");
			desc.PullFactor = 0.0f;
			desc.RepulsionFactor = 0.5f;
			desc.RepulsionExponent = 1.5f;
			desc.InnerRadius = 0.0f;
			desc.OuterRadius = 0.3f;
			desc.Flags = HordeFlags.Parse("Barricade", "Impassable");
			Softcore = desc;
			
			desc = new BarricadeDesc("StrongSoftcore");
			desc.PullFactor = 0.0f;
			desc.RepulsionFactor = 2.0f;
			desc.InnerRadius = 0.0f;
			desc.OuterRadius = 0.3f;
			desc.Flags = HordeFlags.Parse("Barricade", "Impassable");
			StrongSoftcore = desc;

			desc = new BarricadeDesc("NoCollision");
			desc.PullFactor = 0.0f;
			desc.RepulsionFactor = 0.0f;
			desc.InnerRadius = 0.0f;
			desc.OuterRadius = 0.1f;
			desc.Flags = HordeFlags.Parse("Barricade", "Impassable");
			NoCollision = desc;

			desc = new BarricadeDesc("Trigger");
			desc.PullFactor = 0.0f;
			desc.RepulsionFactor = 0.0f;
			desc.InnerRadius = 0.0f;
			desc.OuterRadius = 0.1f;
			desc.Flags = HordeFlags.Parse("Barricade");
			Trigger = desc;

			// The name string differs from the field here and for Daze below, so code matching on
			// the name sees Fire and Daze, not Burning and Dazed.
			desc = new BarricadeDesc("Fire");
			desc.PullFactor = 0.0f;
			desc.RepulsionFactor = 0.0f;
			desc.InnerRadius = 0.0f;
			desc.OuterRadius = 2.5f;
			desc.Flags = HordeFlags.Parse("Barricade", "Burning");
			Burning = desc;

			desc = new BarricadeDesc("Daze");
			desc.PullFactor = 0.0f;
			desc.RepulsionFactor = 0.0f;
			desc.InnerRadius = 0.0f;
			desc.OuterRadius = 0.5f;
			desc.Flags = HordeFlags.Parse("Barricade", "Dazing");
			Dazed = desc;

			desc = new BarricadeDesc("Destructible_Barricade");
			desc.PullFactor = 1.0f;
			desc.PullExponent = 1.0f;
			desc.RepulsionFactor = 1.0f;
			desc.InnerRadius = 0.25f;
			desc.OuterRadius = 1.0f;
			desc.Flags = HordeFlags.Parse("Barricade", "Impassable", "Destructible");
			DestructibleBarricade = desc;
		}

		public static IList<BarricadeDesc> All
		{
			get
			{
				List<BarricadeDesc> descs = new List<BarricadeDesc>();

				descs.Add(Hardcore);
				descs.Add(Softcore);
				descs.Add(StrongSoftcore);
				descs.Add(NoCollision);
				descs.Add(Trigger);
				descs.Add(Burning);
				descs.Add(Dazed);
				descs.Add(DestructibleBarricade);

				return descs;
			}
		}
	}
}
