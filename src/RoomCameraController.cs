/*
 * Moves the camera to the centre of the current room, snapping there on the first call and then
 * easing each LateUpdate with SmoothDamp, or jumping straight there when smoothTime is zero or
 * less.
 */
using UnityEngine;

public class RoomCameraController : MonoBehaviour {
    public float smoothTime = 0.15f; // 0 = seco (sin suavizado)

    /// <summary>
    /// velocity is SmoothDamp's running state; it is zeroed on the first snap, so later easing
    /// starts from rest.
    /// </summary>
    Vector3 velocity;
    Vector3 targetPos;
    bool initialized;

    public void SetRoomCenter(Vector3 roomCenter) {
        // respetar la Z de la cámara
        targetPos = new Vector3(roomCenter.x, roomCenter.y, transform.position.z);

        // primera vez: seteo instantáneo (sin SmoothDamp)
        if (!initialized) {
            transform.position = targetPos;
            velocity = Vector3.zero;
            initialized = true;
        }
    }

    private void LateUpdate() {
        if (!initialized) return;

        if (smoothTime <= 0f) {
            transform.position = targetPos;
            return;
        }

        transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, smoothTime);
    }
}
