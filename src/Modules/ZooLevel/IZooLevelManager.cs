/*
 * Reports the current zoo level and changes it to a given level.
 */
namespace GalsaNia.Quatatia.Modules.ZooLevel {
    public interface IZooLevelManager {
        int ZooLevel { get; }
        void ChangeZooLevel(int newLevel);
    }
}
