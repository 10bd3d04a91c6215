/*
 * Logs a message when collision events reach this object; Start and Update do nothing.
 * OnControllerColliderHit fires for CharacterController movement, the other two for collider
 * contacts.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        print("hit 2");
    }

    private void OnCollisionStay(Collision collisionInfo)
    {
        print("hit stay");
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        print("hit");
    }
}
