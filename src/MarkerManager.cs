/*
 * Places the markers shown along the current track section: one near the section's end and, when
 * they fall inside the section, the player's greatest distance, previous distance and one other
 * player's leaderboard score. The section is tracked as an absolute distance range that moves
 * forward on each EnteredSection event. Absolute distances are turned into a z measured from the
 * section start. Each section entry first destroys the previous section's markers, and each record
 * marker is placed at most once between resets. A retry steps the range back by one section length
 * and then re-enters it, so the same section is rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;



public class MarkerManager : MonoBehaviour
{
    /// <summary>
    /// Pulls the end marker back from the section's far edge, so a section 3000 long puts it at z =
    /// 3000 - 750 = 2250.
    /// </summary>
    private const float m_sectionEndMarkerOffsetZ = -750.0f;
    /// <summary>
    /// An other-player score this close to a record marker in the same section is dropped, and a
    /// gap of exactly 200 also counts as too close.
    /// </summary>
    private const float MinMarkerSeparation = 200.0f;

    public GameObject m_sectionEndMarkerPrefab;
	public GameObject m_greatestDistanceTraveledMarkerPrefab;
	public GameObject m_previousDistanceTraveledMarkerPrefab;
    public GameObject m_otherPlayerDistanceTraveledMarkerPrefab;

    /// <summary>
    /// Absolute distance range of the current section: start is the running sum of earlier section
    /// lengths, and end = start + length.
    /// </summary>
    private float m_currentSectionStart = 0.0f;
    private float m_currentSectionEnd = 0.0f;
    private float m_currentSectionLength = 0.0f;

    /// <summary>
    /// Live instances for the current section. Each stays null until placed and is set back to null
    /// by ClearMarkers, so the separation checks only see markers from this section.
    /// </summary>
    private GameObject m_sectionEndMarker = null;
    private GameObject m_greatestDistanceMarker = null;
	private GameObject m_previousDistanceMarker = null;
    private GameObject m_otherPlayerDistanceMarker = null;

    /// <summary>
    /// Once set, a record marker is not tried in later sections until Reset, so a distance lying
    /// exactly on a shared boundary produces only one marker.
    /// </summary>
    private bool m_placedGreatestDistanceMarker = false;
	private bool m_placedPreviousDistanceMarker = false;
    private bool m_placedOtherPlayerDistanceMarker = false;

    /// <summary>
    /// Record distances loaded from the player profile in Reset; a value of zero or less means
    /// there is no record to show.
    /// </summary>
    private float m_greatestDistancePosition = 0.0f;
	private float m_previousDistancePosition = 0.0f;

	
	// Use this for initialization
	void Start ()
    {
        // Handlers are attached and Reset loads the record distances before any section event can
        // arrive.
        GameEventManager.Instance.EnteredSection += OnEnteredSection;
        GameEventManager.Instance.RunRetry += OnRunRetry;

        Reset();
	}
	
    /// <summary>
    /// Destroys every marker still held, nulls its reference, then raises MarkersRemoved. The null
    /// test skips the call when no handler is attached.
    /// </summary>
    void ClearMarkers()
    {
        if (m_sectionEndMarker != null)
        {
            Destroy(m_sectionEndMarker);
            m_sectionEndMarker = null;
        }

        if (m_greatestDistanceMarker != null)
        {
            Destroy(m_greatestDistanceMarker);
            m_greatestDistanceMarker = null;
        }

        if (m_previousDistanceMarker != null)
        {
            Destroy(m_previousDistanceMarker);
            m_previousDistanceMarker = null;
        }

        if (m_otherPlayerDistanceMarker != null)
        {
            Destroy(m_otherPlayerDistanceMarker);
            m_otherPlayerDistanceMarker = null;
        }

        if (GameEventManager.Instance.MarkersRemoved != null)
        {
            GameEventManager.Instance.MarkersRemoved();
        }
    }

    /// <summary>
    /// With isRetry the range steps back one section length: start 3000 with length 2000 becomes
    /// start 1000, end 3000, so the OnEnteredSection that follows lands on the same section again.
    /// Otherwise the range is zeroed, so the first section starts at 0. Both paths clear the placed
    /// flags, reload the records from the profile and remove the markers.
    /// </summary>
    public void Reset(bool isRetry = false)
    {
        if (isRetry)
        {
            m_currentSectionStart -= m_currentSectionLength;
            m_currentSectionEnd = m_currentSectionStart + m_currentSectionLength;
        }
        else
        {
            m_currentSectionLength = 0.0f;
            m_currentSectionStart = 0.0f;
            m_currentSectionEnd = 0.0f;
        }

        m_placedGreatestDistanceMarker = false;
        m_placedPreviousDistanceMarker = false;
        m_placedOtherPlayerDistanceMarker = false;

        m_greatestDistancePosition = 0.0f;
        m_previousDistancePosition = Profile.PlayerProfile.GameStatistics.PreviousDistance;

        m_greatestDistancePosition = Profile.PlayerProfile.GameStatistics.GreatestDistance;

        ClearMarkers();
    }

    /// <summary>
    /// Advances the range by the old length before taking the new one. After a full Reset, entering
    /// a 2000 section gives 0..2000, and a following 1500 section gives 2000..3500. The greatest
    /// and previous markers are tried before the other-player marker so its separation test can see
    /// them.
    /// </summary>
    void OnEnteredSection(float length)
    {
        ClearMarkers();

        m_currentSectionStart += m_currentSectionLength;
        m_currentSectionLength = length;
        m_currentSectionEnd = m_currentSectionStart + m_currentSectionLength;

        PlaceSectionEndMarker();

        if (!m_placedGreatestDistanceMarker)
        {
            TryPlaceDistanceRecordMarker();
        }
        if (!m_placedPreviousDistanceMarker)
        {
            TryPlaceDeathRecordMarker();
        }
        if (!m_placedOtherPlayerDistanceMarker)
        {
            TryPlaceOtherPlayerRecordMarker();
        }
    }

    /// <summary>
    /// Reset(true) keeps m_currentSectionLength, so re-entering with it restores the start that
    /// Reset stepped back.
    /// </summary>
    void OnRunRetry()
    {
        Reset(true);
        OnEnteredSection(m_currentSectionLength);
    }

    void PlaceSectionEndMarker()
    {
        Vector3 position = Vector3.zero;
        // Depends only on the section length, not on the section's absolute start.
        position.z = m_currentSectionEnd - m_currentSectionStart + m_sectionEndMarkerOffsetZ;

        m_sectionEndMarker = Instantiate(m_sectionEndMarkerPrefab, position, Quaternion.identity) as GameObject;
        m_sectionEndMarker.transform.parent = transform;
    }

    void TryPlaceDistanceRecordMarker()
    {
        if (m_greatestDistancePosition <= 0.0f)
        {
            return;
        }

        // Both bounds are inclusive. A record outside the range waits for the section that
        // contains it.
        if (m_greatestDistancePosition < m_currentSectionStart || m_greatestDistancePosition > m_currentSectionEnd)
        {
            return;
        }

        Vector3 position = Vector3.zero;
        // Converts the absolute record into a distance past the section start: a record of 5200 in
        // a section starting at 4000 gives z = 1200.
        position.z = m_greatestDistancePosition - m_currentSectionStart;

        m_greatestDistanceMarker = Instantiate(m_greatestDistanceTraveledMarkerPrefab, position, Quaternion.identity) as GameObject;
        m_greatestDistanceMarker.transform.parent = transform;

        BestDistanceMarker bestDistanceMarker = m_greatestDistanceMarker.GetComponent<BestDistanceMarker>();
        // The cast truncates, so 5200.9 displays as 5200.
        bestDistanceMarker.DisplayDistance = (int)m_greatestDistancePosition;

        m_placedGreatestDistanceMarker = true;
    }

    void TryPlaceDeathRecordMarker()
    {
        // No marker is placed when there is no previous distance, or when it equals the greatest
        // distance, which already has a marker at that spot.
        if (m_previousDistancePosition <= 0.0f || m_previousDistancePosition == m_greatestDistancePosition)
        {
            return;
        }

        if (m_previousDistancePosition < m_currentSectionStart || m_previousDistancePosition > m_currentSectionEnd)
        {
            return;
        }

		Vector3 position = Vector3.zero;
		position.z = m_previousDistancePosition - m_currentSectionStart;

		m_previousDistanceMarker = Instantiate(m_previousDistanceTraveledMarkerPrefab, position, Quaternion.identity) as GameObject;
		m_previousDistanceMarker.transform.parent = transform;
		
		LastDeathMarker lastDeathMarker = m_previousDistanceMarker.GetComponent<LastDeathMarker>();
		lastDeathMarker.DisplayDistance = (int)m_previousDistancePosition;

        m_placedPreviousDistanceMarker = true;
    }

    void TryPlaceOtherPlayerRecordMarker()
    {
        // Continues only when the leaderboard is valid and holds at least one score.
        var leaderboardManager = Singleton<LeaderboardManager>.Instance;
        var hasLeaderboard = leaderboardManager.HasValidLeaderboard;

        if (!hasLeaderboard)
        {
            return;
        }

        var allLeaderboardScores = leaderboardManager.AllLeaderboardScores;

        if (allLeaderboardScores == null || allLeaderboardScores.Count == 0)
        {
            return;
        }

        var leaderboardEntriesWithinSection = new List<MelriLor.PCubed.Services.LeaderboardScore>();
        var user = MelriLor.PCubed.CoreObjectManager.ServiceManager.GetService<MelriLor.PCubed.Services.UserService>().CurrentUser;
        
        foreach (var leaderboardScore in allLeaderboardScores)
        {
            // The current user's own entry is excluded.
            if (leaderboardScore.UserID == user.PCubedID)
            {
                continue;
            }

            if (leaderboardScore.Score < m_currentSectionStart || leaderboardScore.Score > m_currentSectionEnd)
            {
                continue;
            }

            // Drops scores that crowd a record marker. With the greatest-distance marker at 5200,
            // a score of 5350 is 150 away and is skipped, while 5450 is kept.
            if (m_greatestDistanceMarker != null)
            {
                var distance = Mathf.Abs(leaderboardScore.Score - m_greatestDistancePosition);

                if (distance <= MarkerManager.MinMarkerSeparation)
                {
                    continue;
                }
            }

            if (m_previousDistanceMarker != null)
            {
                var distance = Mathf.Abs(leaderboardScore.Score - m_previousDistancePosition);

                if (distance <= MarkerManager.MinMarkerSeparation)
                {
                    continue;
                }
            }

            leaderboardEntriesWithinSection.Add(leaderboardScore);
        }

        if (leaderboardEntriesWithinSection.Count == 0)
        {
            return;
        }

        MelriLor.PCubed.Services.LeaderboardScore leaderboardScoreToShow = null;

        // If the last kept entry has Rank 0, that entry is shown. Otherwise one kept entry is
        // picked at random; Random.Range with ints excludes the upper bound, so any index from 0
        // to Count-1 can come out.
        if (leaderboardEntriesWithinSection[leaderboardEntriesWithinSection.Count - 1].Rank == 0)
        {
            leaderboardScoreToShow = leaderboardEntriesWithinSection[leaderboardEntriesWithinSection.Count - 1];
        }
        else
        {
            leaderboardScoreToShow = leaderboardEntriesWithinSection[Random.Range(0, leaderboardEntriesWithinSection.Count)];
        }

        var positionOfLeaderboardEntry = leaderboardScoreToShow.Score;
        Vector3 position = Vector3.zero;
        // Uses the same section-relative conversion as the record markers.
        position.z = positionOfLeaderboardEntry - m_currentSectionStart;

        m_otherPlayerDistanceMarker = Instantiate(m_otherPlayerDistanceTraveledMarkerPrefab, position, Quaternion.identity) as GameObject;
        m_otherPlayerDistanceMarker.transform.parent = transform;

        var otherPlayerDistanceMarkerComponent = m_otherPlayerDistanceMarker.GetComponent<OtherPlayerMarker>();
        otherPlayerDistanceMarkerComponent.DisplayDistance = (int)leaderboardScoreToShow.Score;
        // Both values are set right after Instantiate, before the marker's Start and first
        // LateUpdate, so they are in place when its Activate raises the approaching event.
        otherPlayerDistanceMarkerComponent.DisplayName = leaderboardScoreToShow.Alias;

        m_placedOtherPlayerDistanceMarker = true;
    }
}
