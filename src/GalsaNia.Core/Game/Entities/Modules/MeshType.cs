namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>The kind of mesh a sprite is drawn on.</summary>
    public enum MeshType
    {
        /// <summary>
        /// The sprite is drawn on a quad mesh.
        /// </summary>
        MeshTypeQuad,
        /// <summary>
        /// The sprite is drawn on a terrain mesh instead.
        /// </summary>
        MeshTypeTerrain,
    }
}
