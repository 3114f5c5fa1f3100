using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof (ThirdPersonCharacter))]
    public class ThirdPersonUserControl : MonoBehaviour
    {
        private ThirdPersonCharacter m_Character; // A reference to the ThirdPersonCharacter on the object
        private Vector3 m_Move;                   // the world-relative desired move direction
        private bool m_Jump;
        




        private void Start()
        {
            if (CameraMain.main == null)
            {
                Debug.LogWarning(
                    "Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.", null);
                // we use self-relative controls in this case, which probably isn't what the user wants, but hey, we warned them!
            }

            // get the third person character ( this should never be null due to require component )
            m_Character = GetComponent<ThirdPersonCharacter>();
        }


        private void Update()
        {
            
            if (!m_Jump)
            {
                m_Jump = CrossPlatformInputManager.GetButtonDown("Jump");
            }
        }
        
        // Fixed update is called in sync with physics
        private void FixedUpdate()
        {
            // read inputs
            float h = CrossPlatformInputManager.GetAxis("Horizontal");
            float v = CrossPlatformInputManager.GetAxis("Vertical");
            bool crouch = Input.GetKey(KeyCode.C);

            // calculate move direction to pass to character
                    m_Move = v*Vector3.forward + h*Vector3.right;
                
#if !MOBILE_INPUT
                
               // walk speed multiplier
			    if (Input.GetKey(KeyCode.LeftShift))
                {
                     m_Move *= 0.5f;
                }
        
#endif
                
                            
            // pass all parameters to the character control script
            m_Character.Move(m_Move, Vector3.zero,1);
            m_Jump = false;
        }
    }
}
