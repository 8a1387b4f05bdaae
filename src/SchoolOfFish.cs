/*
 * Keeps a fixed pool of fish schools, each a circle with a fish type, allowed seasons and a fish
 * stock, and keeps at most maxEnabled of them active. enabledIndexes and disabledIndexes mirror
 * each school's enabled flag. School.SetActive updates those lists through the static Instance, so
 * Instance must be set before any school changes. GotFish lowers a school's stock; an emptied
 * school switches off and starts a random cooldown, after which one disabled school is activated.
 * GetSchool returns the active school under a position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SchoolOfFish : MonoBehaviour {

    [System.Serializable]
    public class School {
        public Vector3 position;
        [SerializeField]
        private bool enabled;
        public float radius = 5f;
        public Fishes type = Fishes.Asp;
        [SerializeField]
        private int amount = 10;
        [SerializeField]
        private int minAmountOfFish = 5;
        [SerializeField]
        private int maxAmountOfFish = 10;
        [SerializeField]
        private bool autumn = true;
        [SerializeField]
        private bool winter = true;
        [SerializeField]
        private bool spring = true;
        public float multiplier = 30;

        /// <summary>
        /// Returns early when nothing changes. It also returns when the current competition season
        /// is not allowed, so an out-of-season school cannot switch either way.
        /// </summary>
        public void SetActive(bool active) {
            if(enabled == active)
                return;

            switch(Game.CurrentCompetition.season) {
                case Season.Autumn: if(!autumn) return; break;
                case Season.Winter: if(!winter) return; break;
                case Season.Spring: if(!spring) return; break;
            }
            enabled = active;
            
            if(!active) {
                Instance.DisableSchool(this);
                // Every deactivation schedules exactly one reactivation after a cooldown, so one
                // school refills for each school that empties.
                Instance.StartTimedActivation();
            } else {
                Instance.EnableSchool(this);
                // The stock is rerolled on every activation and the minimum is lifted to at least
                // 1. The integer Random.Range excludes its maximum, so 5 and 10 give 5 to 9. When
                // the maximum is not above the minimum, the stock equals the minimum.
                if(minAmountOfFish <= 0)
                    minAmountOfFish = 1;
                if(maxAmountOfFish <= minAmountOfFish) {
                    maxAmountOfFish = minAmountOfFish;
                    amount = maxAmountOfFish;
                } else {
                    amount = Random.Range(minAmountOfFish, maxAmountOfFish);
                }
            }
        }
        public void GotFish() {
            amount--;
            if(amount <= 0)
                SetActive(false);
        }

        public bool isEnabled {
            get { return enabled; }
        }
        public int FishLeft {
            get { return amount; }
        }
    }
    

    private static SchoolOfFish instance;
    public int maxEnabled;
    private int EnabledAmount {
        // The enabled count is always read from the enabled index list.
        get { return enabledIndexes.Count; }
        set { enabledAmount = value; }
    }
    public float minCoolDown;
    public float maxCoolDown;
    [SerializeField]
    private int enabledAmount;
    private List<int> enabledIndexes;
    private List<int> disabledIndexes;
    [SerializeField]
    public School[] schools;
    public int SchoolsAmount {
        get; private set;
    }
    public static SchoolOfFish Instance {
        get {
            return instance;
        }
    }
    [SerializeField]
    private bool drawGizmo = true;
    public bool DrawGizmos {
        get {
            return drawGizmo;
        }
    }
    
	void Awake() {
        SchoolsAmount = schools.Length;
        if(maxCoolDown < minCoolDown)
            maxCoolDown = minCoolDown;
    }
    void OnEnable() {
        instance = this;
        // Rebuilds both lists on every enable to mirror each school's enabled flag. Schools still
        // flagged enabled are then switched off, and each of them starts a cooldown.
        enabledIndexes = new List<int>();
        disabledIndexes = new List<int>();
        for(int i = 0; i < schools.Length; i++) {
            if(schools[i].isEnabled)
                enabledIndexes.Add(i);
            else
                disabledIndexes.Add(i);
        }
        for(int i = 0; i < SchoolsAmount; i++) {
            schools[i].SetActive(false);
        }
        ActivateRandomSchools(maxEnabled);
    }
    private void ActivateRandomSchools(int amount) {
        // Caps the request at the free slots; for example, maxEnabled 3 with 2 active and a
        // request for 2 activates 1.
        if(EnabledAmount + amount > maxEnabled) {
            amount = maxEnabled - EnabledAmount;
            if(amount <= 0) {
                return;
            }
        }
        // When the request covers every disabled school, every school not yet flagged is
        // activated, and SetActive moves each in-season index to the enabled list.
        if(amount >= disabledIndexes.Count) {
            List<int> pending = new List<int>(disabledIndexes);
            for(int i = 0; i < pending.Count; i++) {
                
                if(!schools[pending[i]].isEnabled)
                    schools[pending[i]].SetActive(true);
            }
            return;
        }
        // A successful SetActive removes the index from disabledIndexes, so later picks draw from
        // the rest. A pick that lands on an out-of-season school is simply used up.
        for(int i = 0; i < amount; i++) {
            int index = Random.Range(0, disabledIndexes.Count);
            schools[disabledIndexes[index]].SetActive(true);
        }
    }
    private void DisableSchool(School school) {
        for(int i = 0; i < schools.Length; i++) {
            // Matches by reference, so the school found is the exact array entry passed in.
            if(schools[i] == school) {
                enabledIndexes.Remove(i);
                disabledIndexes.Add(i);
                break;
            }
        }
    }
    private void EnableSchool(School school) {
        for(int i = 0; i < schools.Length; i++) {
            if(schools[i] == school) {
                disabledIndexes.Remove(i);
                enabledIndexes.Add(i);
                break;
            }
        }
    }
    /// <summary>
    /// Schools are checked in array order and the first active one whose 3D circle holds the point
    /// wins; null means none.
    /// </summary>
    public School GetSchool(Vector3 position) {
        School school = null;
        for(int i = 0; i < schools.Length; i++) {
            if(schools[i].isEnabled && Vector3.Distance(schools[i].position, position) <= schools[i].radius) {
                school = schools[i];
                break;
            }
        }
        return school;
    }
    public void StartTimedActivation() {
        StartCoroutine(WaitActivation());
    }
    private IEnumerator WaitActivation() {
        // Awake guarantees the maximum is not below the minimum, so the range is valid.
        yield return new WaitForSeconds(Random.Range(minCoolDown, maxCoolDown));
        ActivateRandomSchools(1);
    }
}
