/*
 * Copies the splat weights of terrain ter into myTer once at startup. Source layer k goes to
 * destination layer k*2, and the odd layers in between are zeroed. The size comes from ter, so
 * both alphamaps are read over the same region, and one SetAlphamaps call writes the result.
 */
using UnityEngine;

public class Grap : MonoBehaviour
{
    public Terrain ter;
    public Terrain myTer;

    int alphaMapWidth;  // Width of alphaMap[x,y]
    int alphaMapHeight; // Height of alphaMap[x,y]
    int numOfAlphaLayers;   // Number of alphaMap layers

    float[,,] alphaMap; // [numOfXPixel, numOfZPixel, chanel]
    float[,,] alphaMap1;

    void Start()
    {
        alphaMapWidth = ter.terrainData.alphamapWidth;
        alphaMapHeight = ter.terrainData.alphamapHeight;
        numOfAlphaLayers = ter.terrainData.alphamapLayers;

        alphaMap = myTer.terrainData.GetAlphamaps(0, 0, alphaMapWidth, alphaMapHeight);
        alphaMap1 = ter.terrainData.GetAlphamaps(0, 0, alphaMapWidth, alphaMapHeight);
        
        for(int i = 0; i < alphaMapWidth; i++)
        {
            for (int j = 0; j < alphaMapHeight; j++)
            {
                for (int k = 0; k < numOfAlphaLayers; k++)
                {
                    // Example with 3 source layers: they land in layers 0, 2 and 4, and layers 1
                    // and 3 are set to 0. The last k skips the zeroing, so nothing past layer 2n-2
                    // is written.
                    alphaMap[i, j, k*2] = alphaMap1[i, j, k];
                    if(k < numOfAlphaLayers - 1)
                        alphaMap[i, j, k*2+1] = 0;
                }
            }
        }
        myTer.terrainData.SetAlphamaps(0, 0, alphaMap);
    }
}
