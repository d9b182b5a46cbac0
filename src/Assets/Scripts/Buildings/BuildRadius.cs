/*
 * Each frame shows or hides the circle object to match displayCircle.
 */
using UnityEngine;

public class BuildRadius : MonoBehaviour
{
    public bool displayCircle;
    [SerializeField] private GameObject circle;

    private void Update()
    {
        circle.SetActive(displayCircle);
    }
}
