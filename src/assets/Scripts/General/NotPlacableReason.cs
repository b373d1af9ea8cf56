/*
 * Fixed set of reasons why an entity cannot be placed, modelled as a class with a private
 * constructor and static instances rather than an enum. This lets each reason carry two strings:
 * Display, a message identifier, and Reason, the property's own name. The static constructor
 * creates every instance once, so each reason is a single shared object that can be compared by
 * reference and collected in lists. GetNoEnclosureReason picks the habitat-specific variant of the
 * missing-enclosure reason.
 */
using GalsaNia.Quatatia.Modules.Enclosures;

public class NotPlacableReason
{
    /* 
     * base not placable reasons
     * for animals
     */
	public static NotPlacableReason EnclosureHasNeed { get; private set; }
	public static NotPlacableReason NotAnAnimal { get;  private set; }
	public static NotPlacableReason NotEnoughPlace { get; private set; }
	public static NotPlacableReason WrongSpecies { get; private set; }
	public static NotPlacableReason PlaceOccupied { get; private set; }
	public static NotPlacableReason TooManyRoomMates { get; private set; }
	public static NotPlacableReason NoEnclosure { get; private set; }
	public static NotPlacableReason AlreadyPlaced { get; private set; }
	public static NotPlacableReason NeededForBreeding { get; private set; }
	public static NotPlacableReason OnBreedingCooldown { get; private set; }
    public static NotPlacableReason NotConnectedToEntrance { get; private set; }
    public static NotPlacableReason LevelNotSufficient { get; private set; }
    public static NotPlacableReason CountLimitReached { get; private set; }
    /// <summary>
    /// Set by the extension placement module when the player cannot pay the extension price.
    /// </summary>
    public static NotPlacableReason BalanceNotSufficient { get; private set; }
    /* 
     * for enclosure objects
     */
	public static NotPlacableReason WrongPlayground { get; private set; }
    /* 
     * for enclosures
     */
    public static NotPlacableReason NoEnclosureGrass { get; private set; }
    public static NotPlacableReason NoEnclosureSteppe { get; private set; }
    public static NotPlacableReason NoEnclosureForest { get; private set; }
    public static NotPlacableReason NoEnclosureMountain { get; private set; }
    public static NotPlacableReason NoEnclosureSavanna { get; private set; }
    public static NotPlacableReason NoEnclosureJungle { get; private set; }

	/// <summary>
	/// Maps each of the six habitat types to its own reason. Any other value falls back to the
	/// generic NoEnclosure. For example, Savanna yields NoEnclosureSavanna.
	/// </summary>
	public static NotPlacableReason GetNoEnclosureReason(EnclosureType enclosureType)
	{
		switch (enclosureType)
		{
			case EnclosureType.Forest:
				return NoEnclosureForest;
			case EnclosureType.Grass:
				return NoEnclosureGrass;
			case EnclosureType.Jungle:
				return NoEnclosureJungle;
			case EnclosureType.Mountain:
				return NoEnclosureMountain;
			case EnclosureType.Savanna:
				return NoEnclosureSavanna;
			case EnclosureType.Steppe:
				return NoEnclosureSteppe;
			default:
				return NoEnclosure;
		}
	}

    /// <summary>
    /// Runs once, before the first access to any static member. Every property is therefore set
    /// before it is first read, and no instance is ever created twice.
    /// </summary>
    static NotPlacableReason() {
        
		EnclosureHasNeed = new NotPlacableReason ("not_placable_reason_scrollingmessage_enclosure_has_need", "EnclosureHasNeed");
		NotAnAnimal = new NotPlacableReason ("not_placable_reason_scrollingmessage_not_an_animal", "NotAnAnimal");
		NotEnoughPlace = new NotPlacableReason ("not_placable_reason_scrollingmessage_not_enough_room", "NotEnoughPlace");
		WrongSpecies = new NotPlacableReason ("not_placable_reason_scrollingmessage_wrong_species", "WrongSpecies");
		PlaceOccupied = new NotPlacableReason ("not_placable_reason_scrollingmessage_place_occupied", "PlaceOccupied");
		TooManyRoomMates = new NotPlacableReason ("not_placable_reason_scrollingmessage_too_many_animals", "TooManyRoomMates");
		NoEnclosure = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure", "NoEnclosure");
		AlreadyPlaced = new NotPlacableReason ("not_placable_reason_scrollingmessage_already_placed", "AlreadyPlaced");
		NeededForBreeding = new NotPlacableReason ("not_placable_reason_scrollingmessage_animal_breeding", "NeededForBreeding");
		OnBreedingCooldown = new NotPlacableReason ("not_placable_reason_scrollingmessage_animal_breeding_cooldown", "OnBreedingCooldown");
        NotConnectedToEntrance = new NotPlacableReason("not_placable_reason_scrollingmessage_not_connected_to_entrance", "NotConnectedToEntrance");
        LevelNotSufficient = new NotPlacableReason("not_placable_reason_scrollingmessage_level_not_sufficient", "LevelNotSufficient");
        CountLimitReached = new NotPlacableReason("not_placable_reason_scrollingmessage_count_limit_reached", "CountLimitReached");
        BalanceNotSufficient = new NotPlacableReason("not_placable_reason_scrollingmessage_balance_not_sufficient", "BalanceNotSufficient");

		// ForObjects
		WrongPlayground = new NotPlacableReason ("not_placable_reason_scrollingmessage_wrong_playground", "WrongPlayground");

		NoEnclosureGrass = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure_grass", "NoEnclosureGrass");
		NoEnclosureSteppe = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure_steppe", "NoEnclosureSteppe");
		NoEnclosureForest = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure_forest", "NoEnclosureForest");
		NoEnclosureMountain = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure_mountain", "NoEnclosureMountain");
		NoEnclosureSavanna = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure_savanna", "NoEnclosureSavanna");
		NoEnclosureJungle = new NotPlacableReason ("not_placable_reason_scrollingmessage_no_enclosure_jungle", "NoEnclosureJungle");
    }

    /// <summary>
    /// Private, so no code outside this class can create new reasons.
    /// </summary>
    private NotPlacableReason(string display, string reason)
    {
        Display = display;
        Reason = reason;
    }

    /// <summary>
    /// Used by ToString; Reason is not.
    /// </summary>
    public string Display { get; private set; }
    public string Reason { get; private set; }

    /// <summary>
    /// Example: PlaceOccupied prints as "NotPlacableReason: " followed by its Display string.
    /// </summary>
    public override string ToString()
    {
        return GetType().Name + ": " + Display;
    }
}
