using System.Collections.Generic;
using UnityEngine;

public class Turntable : MonoBehaviour {

    [SerializeField]
    private float speed = 5f;
    [SerializeField]
    private int activateIndex = 1;

    [SerializeField]
    private List<GameObject> activateList;

    [SerializeField]
    private float time;
    [SerializeField]
    private float loopTime;

    void Update () {
        time += Time.deltaTime;
        // Spins around the world up axis, so a tilted parent does not tilt the spin.
        transform.Rotate(Vector3.up * speed * Time.deltaTime, Space.World);

        if (time >= loopTime) {
            ChangeItem();
            time = 0;
        }
    }

    private void ChangeItem () {
        activateIndex = activateIndex + 1;

        if (activateIndex >= activateList.Count) { activateIndex = 0; }

        // Hides the item shown before, wrapping around the list; with a list of one it is the entry
        // it then shows again.
        int i = activateIndex - 1;
        if (i < 0) { i = activateList.Count + i; }
        activateList[i].SetActive(false);
        activateList[activateIndex].SetActive(true);
    }
}
