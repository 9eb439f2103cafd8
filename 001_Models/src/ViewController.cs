/*
 * Has empty Start and Update methods, so the component does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening; // DOTweenを使うための名前空間

public class ViewController : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
