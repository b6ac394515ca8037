using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Instance is looked up when first asked for, not set in Awake, since subclasses declare
    /// their own Awake. A destroyed instance compares equal to null, so the next live one (a new
    /// scene's) is found again; null when there is none.
    /// </summary>
    public class Singleton<T> : MonoBehaviourBase where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                }
                return s_instance;
            }
        }
    }
}
