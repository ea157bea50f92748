using UnityEngine;

public partial class PlayingCard
{
    /// <summary>
    /// The card atlas is a grid of uvAnimationTileX by uvAnimationTileY cells, numbered row by row from the top left,
    /// filling mTextureDrawablePercentage of the texture from its top left corner.
    /// </summary>
    public static void GetSourceRectForIndex(int index, out Vector2 tiling, out Vector2 offset)
    {
        tiling = new Vector2(mTextureDrawablePercentage.x / uvAnimationTileX, mTextureDrawablePercentage.y / uvAnimationTileY);

        int column = index % (int)uvAnimationTileX;
        int row = index / (int)uvAnimationTileX;

        offset = new Vector2(column * tiling.x, 1f - (row + 1) * tiling.y);
    }
}
