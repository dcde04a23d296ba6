/*
 * Holds the splash screen for at least totalTimeToShow seconds, then has levelManager load the
 * next scene once localization is ready.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolleLor
{
    public class SplashSceneController : MonoBehaviour
    {        
        public LevelManager levelManager;
       
        public float totalTimeToShow = 2f;
                    
        void Start ()
        {
                    
        }

      
        void Update ()
        {
            // The timer keeps running below zero, so after the delay Update checks readiness every
            // frame until it succeeds.
            totalTimeToShow -= Time.deltaTime;
            if (totalTimeToShow < 0)
            {            
                if (LocalizationManager.Instance.IsReady())
                {                
                    levelManager.LoadNextScene();
                }
            }
        }    

        private bool CheckManagers()
        {            
            return  LocalizationManager.Instance.IsReady() &&
                PreferencesManager.Instance.IsReady() && 
                LocalizationManager.Instance.IsReady() && 
                ApplicationManager.Instance.IsReady();            
        }

          
    }
}
