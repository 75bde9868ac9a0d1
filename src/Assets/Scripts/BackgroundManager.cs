/*
 * Scrolls an endless vertical background made of a fixed ring of sprite tiles. The first load
 * builds enough tiles to cover the camera height plus spares. Once StartGame runs, CheckTiles
 * periodically moves tiles that have left the view to the top of the column, so the column keeps
 * extending upward. Changing the background hands each tile's material a next texture and a fade
 * start: the tile holding the camera's top edge fades, while tiles above it switch outright.
 * PrestigeReset destroys the tiles so the next load rebuilds them.
 */
using System.Collections;
using UnityEngine;

public class BackgroundManager : MonoSingleton<BackgroundManager>
{
    /// <summary>
    /// Seconds before the first tile check and between later checks.
    /// </summary>
    const float CHECK_TILE_RATE = 5f;

    public Camera mainCamera;
    public Transform backgroundTilePrefab;
    public float tileSize;
    public Transform backgroundContainer;
    public SpriteRenderer shadow;

    SpriteRenderer[] backgroundTiles;
    /// <summary>
    /// Counts recycled tiles; taken modulo the tile count, it gives the lowest tile in the column.
    /// </summary>
    int currentIndex;
    Sprite currentBackground;
    /// <summary>
    /// The material's _Distance value, compared with the space left above the fade point in
    /// LoadBackground.
    /// </summary>
    float fadeDistance;

    protected override void init()
    {
        base.init();
        shadow.FitToCamera(mainCamera, RendererExtensions.CameraFitMode.StretchBoth);
    }

    public void StartGame()
    {
        InvokeRepeating("CheckTiles", CHECK_TILE_RATE, CHECK_TILE_RATE);
    }

    public void CheckTiles()
    {
        // Does nothing until tiles exist. Recycles tiles from the bottom upward and stops at the
        // first one still visible; a moved tile jumps the column's full height and takes the
        // current background.
        while (backgroundTiles != null)
        {
            int tileIndex = currentIndex % backgroundTiles.Length;
            if (backgroundTiles[tileIndex].IsVisibleFrom(mainCamera) == false)
            {
                backgroundTiles[tileIndex].transform.SetLocalPositionY(backgroundTiles[tileIndex].transform.localPosition.y + tileSize * backgroundTiles.Length);
                backgroundTiles[tileIndex].sprite = currentBackground;
                backgroundTiles[tileIndex].material.SetTexture("_NextTex", currentBackground.texture);

                currentIndex++;
            }
            else
            {
                break;
            }
        }
    }

    public IEnumerator LoadAsyncCoroutine(Sprite background)
    {
        if (backgroundTiles == null)
        {
            float screenHeight = mainCamera.orthographicSize * 2;
            // Camera height divided by tile size, rounded down, plus three spares. E.g.
            // orthographicSize 5 and tileSize 4 give 2 + 3 = 5 tiles and startingY = -(3 - 1) * 4
            // = -8, placing tiles at -8, -4, 0, 4 and 8.
            backgroundTiles = new SpriteRenderer[Mathf.FloorToInt(screenHeight / tileSize) + 3];
            float startingY = -((Mathf.CeilToInt(backgroundTiles.Length / 2f) - 1) * tileSize);
            for (int i = 0; i < backgroundTiles.Length; i++)
            {
                Transform newTile = Instantiate(backgroundTilePrefab);
                newTile.SetParent(backgroundContainer);
                float y = startingY + i * tileSize;
                newTile.localPosition = new Vector3(0, y, 0);
                backgroundTiles[i] = newTile.GetComponent<SpriteRenderer>();
                backgroundTiles[i].sprite = background;
                backgroundTiles[i].material.SetTexture("_NextTex", background.texture);

                // Until the loop ends, the array still holds null entries, and currentBackground
                // is set only afterwards.
                yield return null; // load 1 tile per frame
            }
            currentIndex = 0;
            fadeDistance = backgroundTiles[0].material.GetFloat("_Distance");
            currentBackground = background;
        }
        else
        {
            LoadBackground(background);
            yield break;
        }
    }

    public void LoadBackground(Sprite background)
    {
        if (backgroundTiles == null)
        {
            float screenHeight = mainCamera.orthographicSize * 2;
            backgroundTiles = new SpriteRenderer[Mathf.FloorToInt(screenHeight / tileSize) + 3];
            float startingY = -((Mathf.CeilToInt(backgroundTiles.Length / 2f) - 1) * tileSize);
            for (int i = 0; i < backgroundTiles.Length; i++)
            {
                Transform newTile = Instantiate(backgroundTilePrefab);
                newTile.SetParent(backgroundContainer);
                float y = startingY + i * tileSize;
                newTile.localPosition = new Vector3(0, y, 0);
                backgroundTiles[i] = newTile.GetComponent<SpriteRenderer>();
                backgroundTiles[i].sprite = background;
                backgroundTiles[i].material.SetTexture("_NextTex", background.texture);
            }
            currentIndex = 0;
            fadeDistance = backgroundTiles[0].material.GetFloat("_Distance");
        }
        else
        {
            // fade point
            Vector3 mainCameraTopRightCorner = mainCamera.ViewportToWorldPoint(new Vector3(1, 1));
            float cameraMaxY = mainCameraTopRightCorner.y;

            // Starting from the lowest tile, steps up to the first whose top is above the camera's
            // top edge.
            int tileIndex = currentIndex % backgroundTiles.Length;
            while (backgroundTiles[tileIndex].bounds.max.y <= cameraMaxY)
            {
                tileIndex = (tileIndex + 1) % backgroundTiles.Length;
            }

            float tileMinY = backgroundTiles[tileIndex].bounds.min.y;
            // How far up that tile the camera's top edge sits, as a fraction: with tile bottom 10,
            // camera top 13 and tileSize 4 it is 0.75.
            float fadePoint = (cameraMaxY - tileMinY) / tileSize;

            // If less of the tile remains above the edge than the fade spans, the fade starts in
            // this tile and carries into the next one at fadePoint minus 1.
            if (1 - fadePoint < fadeDistance)
            {
                backgroundTiles[tileIndex].material.SetTexture("_NextTex", background.texture);
                backgroundTiles[tileIndex].material.SetFloat("_Start", fadePoint);
                tileIndex = (tileIndex + 1) % backgroundTiles.Length;
                fadePoint--;
            }

            backgroundTiles[tileIndex].material.SetTexture("_NextTex", background.texture);
            backgroundTiles[tileIndex].material.SetFloat("_Start", fadePoint);

            // Counts the tiles above the fade tile up to the top of the column. With 5 tiles,
            // lowest index 3 and fade tile 0, the fade tile is third from the bottom, so 5 - 1 - 2
            // = 2 tiles (indices 1 and 2) switch sprite directly.
            int tileToChangeAmount = backgroundTiles.Length - 1 - (tileIndex + backgroundTiles.Length - (currentIndex % backgroundTiles.Length)) % backgroundTiles.Length;

            for (int i = 0; i < tileToChangeAmount; i++)
            {
                int newTileIndex = (tileIndex + i + 1) % backgroundTiles.Length;
                backgroundTiles[newTileIndex].sprite = background;
                backgroundTiles[newTileIndex].material.SetTexture("_NextTex", background.texture);
            }
        }

        currentBackground = background;
    }

    public void PrestigeReset()
    {
        foreach (var backgroundTile in backgroundTiles)
        {
            Destroy(backgroundTile.gameObject);
        }
        // Cleared so the next load rebuilds the tiles, and CheckTiles stays idle until then.
        backgroundTiles = null;
        currentBackground = null;
    }
}
