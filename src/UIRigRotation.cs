/*
 * Rotates this RectTransform by speed degrees per second, fetching the component on every frame.
 */
using UnityEngine;

public class UIRigRotation : MonoBehaviour {

    [SerializeField]
    private Vector3 speed;

    void Update () {
        GetComponent<RectTransform>().Rotate(speed * Time.deltaTime);
    }
}
