/*
 * Keeps a trigger strip following the camera horizontally and kills any AnimatedCharacter that
 * enters it, so characters falling below the terrain die wherever the camera is.
 */
using UnityEngine;

public class UndergroundController : MonoBehaviour
{
    Transform undergroundObjectTransform;
    Transform mainCameraTransform;

    void Start()
    {
        this.undergroundObjectTransform = gameObject.transform;
        this.mainCameraTransform = Camera.main.transform;
    }

    void Update()
    {
        // Only x follows the camera; y and z keep their scene values.
        undergroundObjectTransform.transform.position = new Vector3(mainCameraTransform.position.x, undergroundObjectTransform.transform.position.y, undergroundObjectTransform.transform.position.z);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        var animatedCharacter = other.GetComponent<AnimatedCharacter>();
        if (animatedCharacter)
        {
            animatedCharacter.Kill();
        }
    }
}
