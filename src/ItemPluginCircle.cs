/*
 * Makes an unused item spin about its Y axis at rotationSpeed degrees per second and bob up and
 * down at 0.1 units per second. It stops moving once the item is used.
 */
using UnityEngine;
using DG.Tweening;

public class ItemPluginCircle : MonoBehaviour {
    [SerializeField] Item item;

    [SerializeField] float rotationSpeed = 100.0f;
    float elevationDir = 0.1f;
    float elevationTopCap;
    float elevationBotCap;

    /// <summary>
    /// The bob limits are random per instance: the top lies between the start height and 0.5 above
    /// it, the bottom between the start height and 1.0 below it.
    /// </summary>
    void Start() {
        elevationTopCap = Random.Range(transform.localPosition.y, transform.localPosition.y + 0.5f);
        elevationBotCap = Random.Range(transform.localPosition.y, transform.localPosition.y - 1.0f);
    }

    void Update() {
        if (item.itemDatas.isUsed == false) {
            transform.Rotate(0, rotationSpeed * Time.deltaTime, 0);

            // Reaching either limit reverses the direction, so the item oscillates between them.
            if (transform.localPosition.y >= elevationTopCap) {
                elevationDir = -0.1f;
            } else if (transform.localPosition.y <= elevationBotCap) {
                elevationDir = 0.1f;
            }
            transform.Translate(0, elevationDir * Time.deltaTime, 0);
        }
    }
}
