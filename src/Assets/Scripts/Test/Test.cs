/*
 * On Start, wires the test scene by passing the data and runner to the view.
 */
using LORNEREX;
using UnityEngine;
using UnityEngine.UI;

public class Test : MonoBehaviour
{
    public TestData data;
    public TestRunner runner;
    public TestView view;

    [Space(20)]
    public float gold = 25;

    void Start()
    {
        this.view.Initialize(this.data, this.runner);
    }
}
