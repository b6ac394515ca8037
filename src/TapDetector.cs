using UnityEngine;
/// <summary>
/// We need this to detect if the tile is tapped instead of swiped.
/// </summary>
public class TapDetector : Fenlera.Singleton<TapDetector>
{

    #region PRIVATE_MEMBER_VARIABLES
	[SerializeField] private float m_isTapDistanceThreshold;
	[SerializeField] private float m_isTapTimeThreshold;
    private bool m_foundTap=false;
	private float m_isTapTime = 0;
	private Vector2 m_isTapPosition = Vector2.zero;
	#endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// Once a tap is found, input is ignored until StartListeningForTap clears the flag.
    /// </summary>
    void Update(){
        if(!m_foundTap){
  		     if (Input.GetMouseButtonDown(0)) {
				m_isTapTime = Time.time;
				m_isTapPosition = Input.mousePosition;

				// Normalise for difference screen sizes.
				m_isTapPosition.x /= Screen.width;
				m_isTapPosition.y /= Screen.height;
			}

			// A release with no recorded press is measured against the last stored press, which
			// starts at position zero and time zero.
			if (Input.GetMouseButtonUp(0)) {
				Vector2 exitPosition = Input.mousePosition;

				// Normalise for difference screen sizes.
				exitPosition.x /= Screen.width;
				exitPosition.y /= Screen.height;

				float distTravelled = (exitPosition - m_isTapPosition).magnitude;
				float timeElapsed = Time.time - m_isTapTime;

				// Both values must be strictly below their thresholds, so a zero threshold never
				// finds a tap.
				if (distTravelled < m_isTapDistanceThreshold && timeElapsed < m_isTapTimeThreshold) {
					//notify FoundTap
                    m_foundTap=true;
				}
			}
        }
    }
    /// <summary>
    /// call this so that next time Individual board made the swipe we can calculate if it is a tap
    /// </summary>
    public void StartListeningForTap(){
       
        m_foundTap = false;
    }
    /// <summary>
    /// Check if tap was found
    /// </summary>
    /// <returns>True if tap was found, False otherwise</returns>
    public bool FoundTap(){
        return m_foundTap;
    }
	#endregion
}
