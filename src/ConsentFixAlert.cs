using UnityEngine;

/// <summary>
/// Carries no behaviour; the empty Update still gets called each frame.
/// </summary>
public class ConsentFixAlert : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {

    }
}
