/*
 * Spins two transforms about their own z axis each frame at separate speeds. Each speed is scaled
 * by frame time, so it is in degrees per second.
 */
using UnityEngine;

public class RotatingShine : MonoBehaviour
{
    [SerializeField]
    private Transform m_shine1;

    [SerializeField]
    private Transform m_shine2;

    [SerializeField]
    private float shine1RotationSpeed = 20f;

    [SerializeField]
    private float shine2RotationSpeed = 15f;

	// Update is called once per frame
	void Update ()
    {
        m_shine1.Rotate(new Vector3(0, 0, shine1RotationSpeed * Time.deltaTime));
        m_shine2.Rotate(new Vector3(0, 0, shine2RotationSpeed * Time.deltaTime));
	}
}
