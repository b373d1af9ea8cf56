/*
 * Describes a tip by id, name, category and type, with its content held in a list of steps.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tips {
    public interface ITip {

        MongoId Id { get; }
        List<VOTipStep> Steps { get; }
        string Name { get; }
        TipCategory Category { get; }
        TipType Type { get; }
    }
}
