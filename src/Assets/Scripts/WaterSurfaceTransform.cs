/*
 * Keeps an object floating on an HDRP water surface: each frame it searches the water height under
 * the object's x and z and sets only its y to that height, leaving it in place when the search
 * fails.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class WaterSurfaceTransform : MonoBehaviour
{
    public WaterSurface targetSurface;
    WaterSearchParameters searchParameters;
    WaterSearchResult searchResult;

    public int numIterations = 8;
    public float error = 0.01f;

    // Update is called once per frame
    void Update()
    {
        // Update position of the object
        if (targetSurface != null)
        {
            // Starting from the previous result's candidate lets the search converge in few
            // iterations while the object moves.
            searchParameters.startPosition = searchResult.candidateLocation;
            searchParameters.targetPosition = gameObject.transform.position;
            searchParameters.error = error;
            searchParameters.maxIterations = numIterations;

            if (targetSurface.FindWaterSurfaceHeight(searchParameters, out searchResult))
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, searchResult.height, gameObject.transform.position.z);
            }
        }
    }
}
