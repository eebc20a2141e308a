// Stand-in for the game's navigation types (host), as the spawn cards name them.
namespace RoR2.Navigation
{
    public class MapNodeGroup
    {
        public enum GraphType { Ground, Air }
    }

    [System.Flags]
    public enum NodeFlags { None = 0, NoCharacterSpawn = 1 }
}
