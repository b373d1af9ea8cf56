/*
 * Defines the zoo's fixed set of entity types as static properties. The static constructor creates
 * each instance once, with its string key. The key "buildings" matches BuildingFactory's resource
 * prefix. Private setters keep the set from being reassigned from outside.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park
{
  public class GameEntityTypeZoo : GameEntityType
  {
    /// <summary>
    /// Runs before the first access to any of the properties below, so none of them is null when
    /// read.
    /// </summary>
    static GameEntityTypeZoo()
    {
      UNKNOWN = new GameEntityTypeZoo ("unknown");
      ANIMALS = new GameEntityTypeZoo ("animals");
      BUILDINGS = new GameEntityTypeZoo ("buildings");
      DECORATIONS = new GameEntityTypeZoo ("decorations");
      ENCLOSURES = new GameEntityTypeZoo ("enclosures");
      ENCLOSURE_OBJECTS = new GameEntityTypeZoo ("enclosure_objects");
      ENCLOSURE_DECO = new GameEntityTypeZoo ("enclosure_deco");
      GROUNDS = new GameEntityTypeZoo ("grounds");
      EMPLOYEES = new GameEntityTypeZoo ("employees");
      WASTE = new GameEntityTypeZoo("waste");
    }

    /// <summary>
    /// Protected so that only this class and its subclasses can create new types.
    /// </summary>
    protected GameEntityTypeZoo (string type) : base (type)
    {
    }

    public static GameEntityType UNKNOWN { get; private set; }
    public static GameEntityType ANIMALS { get; private set; }
    public static GameEntityType BUILDINGS { get; private set; }
    public static GameEntityType DECORATIONS { get; private set; }
    public static GameEntityType ENCLOSURES { get; private set; }
    public static GameEntityType ENCLOSURE_OBJECTS { get; private set; }
    public static GameEntityType ENCLOSURE_DECO { get; private set; }
    public static GameEntityType GROUNDS { get; private set; }
    public static GameEntityType EMPLOYEES { get; private set; }
    public static GameEntityType WASTE { get; private set; }
  }
}
