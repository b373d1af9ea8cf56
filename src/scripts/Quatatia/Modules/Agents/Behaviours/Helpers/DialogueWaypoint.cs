/*
 * Stores a distance along a route, a dialogue key, and whether that point has been visited
 * (starting false).
 */
namespace GalsaNia.Quatatia.Modules.Agents.Behaviours.Helpers
{
    public class DialogueWaypoint
    {
	    public DialogueWaypoint(float distanceLocation, string dialogueLoca)
	    {
		    DistanceLocation = distanceLocation;
		    DialogueLoca = dialogueLoca;
		    Visited = false;
	    }

	    public float DistanceLocation { get; set; }

		public string DialogueLoca { get; set; }

		public bool Visited { get; set; }
	}
}
