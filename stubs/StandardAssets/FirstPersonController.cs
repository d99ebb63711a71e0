// Stand-in for Unity Standard Assets' first-person character (the project's modified copy):
// FirstPersonController moves from the public MoveForward/MoveBackward/MoveLeft/MoveRight/Sprint
// flags that SprintDisable writes every frame (they replace the controller's own input) and turns
// by the mouse; MouseLook only carries the static sensitivities that AnimateGun sets.
// No character physics (gravity, jumping, head bob, footsteps): the transform is moved directly.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
        public float m_WalkSpeed = 5f;
        public float m_RunSpeed = 10f;

        public bool EnableSprint;
        public bool MoveForward;
        public bool MoveBackward;
        public bool MoveLeft;
        public bool MoveRight;
        public bool Sprint;

        float m_Pitch;

        void Update()
        {
            // Yaw turns the body about the vertical axis; pitch tilts a child camera, within +-90 degrees.
            float yaw = Input.GetAxis("Mouse X") * MouseLook.XSensitivity;
            transform.localRotation = transform.localRotation * Quaternion.Euler(0f, yaw, 0f);
            Camera cam = ChildCamera();
            if (cam != null)
            {
                float pitch = Mathf.Clamp(m_Pitch - Input.GetAxis("Mouse Y") * MouseLook.YSensitivity, -90f, 90f);
                cam.transform.localRotation = cam.transform.localRotation * Quaternion.Euler(pitch - m_Pitch, 0f, 0f);
                m_Pitch = pitch;
            }

            // Forward and right flattened onto the ground plane.
            Vector3 forward = transform.forward;
            forward.y = 0f;
            forward = forward.normalized;
            Vector3 right = transform.right;
            right.y = 0f;
            right = right.normalized;

            Vector3 move = Vector3.zero;
            if (MoveForward) move += forward;
            if (MoveBackward) move -= forward;
            if (MoveRight) move += right;
            if (MoveLeft) move -= right;
            if (move.sqrMagnitude > 1f) move = move.normalized;

            float speed = Sprint && EnableSprint ? m_RunSpeed : m_WalkSpeed;
            transform.position = transform.position + move * speed * Time.deltaTime;
        }

        Camera ChildCamera()
        {
            foreach (Camera c in GetComponentsInChildren<Camera>())
                if (c.gameObject != gameObject) return c;
            return null;
        }
    }

    public class MouseLook
    {
        public static float XSensitivity = 2f;
        public static float YSensitivity = 2f;
    }
}

namespace UnityStandardAssets.ImageEffects { }
