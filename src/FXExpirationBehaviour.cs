/*
 * Destroys its GameObject once no particle system collected under it at Start reports IsAlive; the
 * alive flag stays true only in that case. With no systems it goes on the first Update.
 */
using UnityEngine;

public class FXExpirationBehaviour : MonoBehaviour 
{
    protected ParticleSystem[] particleSystems;
    
    public bool shouldDeleteOnFinish = true;
    void Start()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }
    
    void Update()
    {
        if(shouldDeleteOnFinish)
        {
            bool alive = true;
            foreach(ParticleSystem ps in particleSystems)
            {
                if(ps.IsAlive())
                {
                    alive = false;
                    break;
                }
            }
            
            if(alive)
            {
                Destroy(this.gameObject);
            }
            
        }
    }
}
