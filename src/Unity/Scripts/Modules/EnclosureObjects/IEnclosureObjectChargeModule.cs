/*
 * Entity module exposing an id, which needs it supports, a charge count that can be set,
 * validated, recharged or consumed, and xp settings with factors alongside GetXp, which maps a
 * base xp to a result.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Needs;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public interface IEnclosureObjectChargeModule : IGameEntityModule
    {
        string Id { get; }

        bool SupportsNeed(NeedType need);

        int Charges { get; }
        int Xp { get; set; }
        int XpFactor { get; }
        int BonusXpFactor { get; }

        void SetXpFactor(int factor);
        void ValidateCharges();

        void SetCharges(int charges);

        void ReCharge();

        void ConsumeCharge();

        int GetXp(int baseXp);
    }
}
