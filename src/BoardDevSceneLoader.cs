/*
 * Waits each frame until the system loader reports it is initialised, then either sets up the
 * loaded board from an assigned level blueprint or builds a procedural tile list. The fallback is
 * a 6 by 6 grid centred on the origin and stacked into a stepped mound 1 to 3 tiles high.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardDevSceneLoader : BoardTileCreator
{
	[SerializeField]
	private LoadedBoard m_loadedBoard;
	[SerializeField]
	private PlinthController m_plinth;

    
    public LevelBlueprint blueprint;

	public IEnumerator Start()
	{
		while(!Fenlera.Singleton<SystemLoader>.Instance.IsInitialised()){
			yield return null;
		}

        if (blueprint != null)
        {
            BoardData bd = new BoardData(blueprint);
            m_loadedBoard.SetupWithBoardData(bd, null);
        }
        else
        {
            List<TileData> tileLayout = new List<TileData>();
            for (int x = 0; x < 6; x++)
            {
                for (int z = 0; z < 6; z++)
                {
                    int height = 1;


                    // Shifting x and z by 3 gives -3..2. Shifted values in -2..1 get height 2: x=1
                    // becomes -2 and qualifies, while x=0 becomes -3 and stays at 1.
                    if(x-3 >= -2 && x-3 < 2 && z-3 >= -2 && z-3 < 2)
                    {
                        height = 2;
                    }

                    // The inner 2 by 2 block, with shifted values -1 and 0, is raised to height 3.
                    if (x - 3 >= -1 && x - 3 < 1 && z - 3 >= -1 && z - 3 < 1)
                    {
                        height = 3;
                    }

                    for (int y = 0; y < height; y++)
                    {
                        TileType type = TileType.None;
                        // The integer Random.Range excludes its upper bound, so each stacked tile
                        // has a 1 in 30 chance of being a chest tile.
                        if (Random.Range(0, 30) == 0)
                        {
                            type = TileType.ChestTile;
                        }
                        tileLayout.Add(new TileData { PositionX = x - 3, PositionY = y, PositionZ = z - 3, Type = type, Letter = '-' });
                    }
                }
            }
        }
	}
}
