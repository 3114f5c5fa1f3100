using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof (NavMeshAgent))]
    [RequireComponent(typeof (ThirdPersonCharacter))]
    public class AICharacterControl : MonoBehaviour
    {
        // the main entry point for the bot
        
        /// <summary>
        /// The target is the navigation destination
        /// </summary>
        public Transform target; 

        public NavMeshAgent agent { get; private set; }             // the navmesh agent required for the path finding
        public ThirdPersonCharacter character { get; private set; } // the character we are controlling

        


        // Use this for initialization
        private void Start()
        {
	        
            // get the components on the object we need ( should not be null due to require component so no need to check )
            agent = GetComponentInChildren<NavMeshAgent>();
            character = GetComponent<ThirdPersonCharacter>();

            // The agent is not allowed to turn the transform; its only job here is to supply
            // desiredVelocity for ThirdPersonCharacter.Move.
            agent.updateRotation = false;
            agent.updatePosition = true;
            
        }


        // Update is called once per frame
        private void Update()
        {
            if (target != null)
            {
                // The destination is set again every frame, so a target that moves keeps being
                // followed.
                agent.SetDestination(target.position);
                
            }
                

            if (target != null)
            {
                // Move normalizes any vector longer than 1, so the speed comes from the
                // character's MovementSpeed and not from the agent.
                character.Move(agent.desiredVelocity, Vector3.zero, 1f);
                
            }
                
            else
            {
				
                // A zero move is still sent, so FixedUpdate sets the rigidbody velocity to zero
                // and the character stops.
                character.Move(Vector3.zero, Vector3.zero, 1f);
            }
        }



        public void SetTarget(Transform target)
        {
            this.target = target;
        }
    }
}
