/*
 * Drives one spawned Mama object through an INACTIVE, PATROL and TRAVEL state machine, which
 * Update ticks each frame once the object exists. InitializeNewMama builds the object from a model
 * prefab and starts it INACTIVE. ActivateMama sends it to a node picked by
 * GetRandomValidPatrolNode, and PatrolBehavior and TravelBehavior then alternate between waiting
 * visibly on a node and a hidden travel timer that ends at a newly picked node. Noises, the
 * flashlight and player distance feed an alert timer, which steers node choice and can lead to
 * RequestJumpscareDeath. When jumpscares are on, that request locks the state at INACTIVE for
 * good, and the jumpscare ends by restarting the level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MamaManager : MonoBehaviour
{
    /// <summary>
    /// Bounds for how long Mama stays hidden in TRAVEL; OnEnterTravel draws a new value between
    /// them on each trip.
    /// </summary>
    [SerializeField] float travelTimeMin = 1.0f;
    [SerializeField] float travelTimeMax = 2.0f;
    /// <summary>
    /// Maximum hearing distance of Mama's idle sounds, written into their audio items once in
    /// Awake.
    /// </summary>
    [SerializeField] float mamaEmitRange = 10.0f;
    /// <summary>
    /// Splits nodes by player distance: nodes within it go to the secondary interesting list,
    /// farther ones to the plain list that an initial spawn tries first.
    /// </summary>
    [SerializeField] float maxPlayerDistRange = 10.0f;
    [SerializeField] float alertTimerMax = 15.0f;
    /// <summary>
    /// Alert time left above which Mama won't leave her node: with the 15 s default alert, travel
    /// is blocked for the first 3 s.
    /// </summary>
    [SerializeField] float minAlertMoveTime = 12.0f;
    /// <summary>
    /// Misses in a row, with no movable node in striking range, before Mama is forced onto the
    /// closest qualifying node. With 1, the first miss raises the count from 0 to 1 and the second
    /// pick forces the move.
    /// </summary>
    [SerializeField] int moveCloseForceMin = 1;
    /// <summary>
    /// Cooldown after a heard noise; further noises are dropped until it ends, and its expiry
    /// during an alert triggers a closeness check in BaseBehavior.
    /// </summary>
    [SerializeField] float noiseTimer = 0.75f;
    /// <summary>
    /// A player at or under this distance from Mama's node dies at once if visible from it; a node
    /// also has to be more than this plus 1 from the player to count as the closest one.
    /// </summary>
    [SerializeField] float mamaTouchKillDist = 2.0f;
    /// <summary>
    /// During an alert, nodes within this distance of the player join the interesting list.
    /// </summary>
    [SerializeField] float alertMaxMoveDistance = 8.0f;
    [SerializeField] GameObject mama;
    [SerializeField] public MamaSpawner spawnerRef;
    string mamaName = "MamaEvil";

    /// <summary>
    /// Scratch lists cleared and refilled on every GetRandomValidPatrolNode call; their contents
    /// only mean something during a pick.
    /// </summary>
    List<PatrolNode> nodes = new List<PatrolNode>();
    List<PatrolNode> interestingNodes = new List<PatrolNode>();
    List<PatrolNode> interestingNodesSecondary = new List<PatrolNode>();
    List<PatrolNode> hearingRangeNodes = new List<PatrolNode>();
    Mama mamaScript = null;
    /// <summary>
    /// Set when a jumpscare starts; SetState then returns at once, and nothing in this class clears
    /// it.
    /// </summary>
    bool freezeStateSetting = false;
    PatrolNodeSet currentPatrolNodeSet = null;
    float currentTravelTime = 1.0f;
    float currentAlertTimer = 0.0f;
    float lastNoiseTimer = 0.0f;
    /// <summary>
    /// Player distance to Mama's node when the alert began; a player later found under 75% of it
    /// can be killed.
    /// </summary>
    float startAlertDistance = 0.0f;
    MamaState currentState = MamaState.INACTIVE;
    int moveCloseFailCounter = 0;
    /// <summary>
    /// Jumpscares only play while this is true; otherwise RequestJumpscareDeath only logs.
    /// </summary>
    bool debugJumpscareOn = false;

    private void Awake() {
        GameConsole.AddCallback("movetonode", MoveToNode, "Move mama to a specific mode.");
        GameConsole.AddCallback("togglejumpscare", ToggleJumpscares, "Toggle the jumpscares on/off.");
        SetupAudio();
        // In the editor jumpscares start off and can be turned on with the togglejumpscare
        // command.
        if(!Application.isEditor) {
            ToggleJumpscares(true);
        }
    }

    private void Update() {
        // Nothing runs until InitializeNewMama has created the object.
        if(mama == null) return;
        RunBehavior();
    }

    public bool IsAboveGround(Vector3 pos) {
        // A y above -0.2 counts as above ground; callers compare results to keep Mama on the same
        // level as the player or a noise.
        return pos.y > -0.2f;
    }

    public void ToggleJumpscares(bool val) {
        debugJumpscareOn = val;
    }

    public void MoveToNode(int nodeNum) {
        SetState(MamaState.PATROL);
        // nodeNum is one-based: console value 1 picks the set's first node.
        mamaScript.MoveToNode(currentPatrolNodeSet.patrolNodes[nodeNum - 1]);
    }

    public void StartActivation() {
        spawnerRef.StartActivation();
    }

    /// <summary>
    /// Only the first set to register is kept; later ones are refused with an error.
    /// </summary>
    public void SetPatrolNodes(PatrolNodeSet newNodeSet, int startNode) {
        if(currentPatrolNodeSet != null) {
            Debug.LogError("Multiple patrol node sets attempting to register themselves! Please consolidate these.");
            return;
        }
        currentPatrolNodeSet = newNodeSet;
    }

    public void CreateMamaSpawner() {
        InitializeNewMama();
        GameObject spawnerObj = new GameObject();
        spawnerRef = spawnerObj.AddComponent<MamaSpawner>();
    }

    public void ActivateMama() {
        SetState(MamaState.PATROL);
        // With initialSpawn set, the pick tries nodes far from the player first and skips the
        // forced move toward the player.
        mamaScript.MoveToNode(GetRandomValidPatrolNode(null, true));
    }

    public void DeactivateMama() {
        SetState(MamaState.INACTIVE);
    }

    public void RequestDeactivation() {
        spawnerRef.StartDeactivation();
    }

    public void InitializeNewMama() {
        // Any earlier Mama is destroyed first, so only one exists at a time.
        RemoveExistingMama();
        if(RM.patrolNodeSet == null) {
            Debug.Log("Not creating mama because there is no patrol node set.");
            return;
        }
        if(RM.modelManager == null) {
            Debug.LogWarning("Model Manager not found");
            return;
        }
        // Mama is an empty parent that holds the model instance at zero local offset and carries
        // the Mama component.
        mama = new GameObject();
        GameObject mamaModel = Instantiate(RM.modelManager.mamaModel);
        mamaModel.transform.SetParent(mama.transform);
        mamaModel.transform.localPosition = Vector3.zero;
        mamaModel.transform.localRotation = Quaternion.identity;
        mamaScript = mama.AddComponent<Mama>();
        mama.name = mamaName;
        // Forcing runs the INACTIVE hooks even if the state is already INACTIVE, so the new object
        // is hidden and the timers are cleared.
        SetState(MamaState.INACTIVE, true);
        RM.patrolNodeSet.SetPatrolNodes(RM.patrolNodeSetStartNode);
    }

    public void RemoveExistingMama() {
        if(mama == null) return;
        Destroy(mama);
        mama = null;
        mamaScript = null;
    }

    public void OnFlashlightKilled() {
        if(mamaScript == null || currentState == MamaState.INACTIVE) return;
        // An alert that is already running isn't restarted when the flashlight dies.
        if(currentAlertTimer > 0.0f) return;
        SetAlert();
    }

    public void MakeSpawnerManual() {
        if(spawnerRef != null) spawnerRef.ForceManualSpawn();
    }

    public void OnNoise(Vector3 noisePosition, bool bigNoise = false) {
        // The HUD reacts to every noise, even while Mama is inactive.
        RM.hud.OnNoise(bigNoise);
        if(mama == null || currentState == MamaState.INACTIVE) return;

        if(mamaScript == null) return;

        // Noises that arrive before Mama has a node, or during the cooldown, are ignored and don't
        // restart the cooldown.
        if(mamaScript.currentPatrolNode == null || lastNoiseTimer > 0.0f) return;

        // Check if above ground is true.
        if(IsAboveGround(mamaScript.currentPatrolNode.transform.position) != IsAboveGround(noisePosition)) return;

        // The cooldown only starts for noises on Mama's level.
        lastNoiseTimer = noiseTimer;
        Vector3 mamaPos = mamaScript.currentPatrolNode.transform.position;
        float dist = Vector3.Distance(noisePosition, mamaPos);
        float checkDist = PatrolNode.GetStrikingDistance();
        // For a noise within striking distance while Mama is on a visible node, the first noise
        // starts an alert; a later one during the alert kills if she can strike and see the
        // player.
        if(dist <= checkDist && mamaScript.IsMamaOnVisibleNode()) {
            if(currentAlertTimer <= 0.0f) {
                SetAlert();
            } else {
                if(mamaScript.IsPlayerWithinStrikingDistance() && mamaScript.CanMamaSeePlayer()) {
                    RequestJumpscareDeath();
                }
            }
            return;
        }

        // Farther noises only make Mama call ForceMaxNodeTime: past 20 units, half of patrol-time
        // noises do; between striking distance and 20, 10% do, and only on a visible node.
        if(dist > 20.0f) {
            if(currentState == MamaState.PATROL && UnityEngine.Random.value < 0.5f) {
                mamaScript.ForceMaxNodeTime();
            }
        } else if(dist > checkDist && mamaScript.IsMamaOnVisibleNode() && currentState == MamaState.PATROL) {
            if(UnityEngine.Random.value < 0.1f) mamaScript.ForceMaxNodeTime();
        }
    }

    private void SetupAudio() {
        SetupAudioItem(AudioController.GetAudioItem(AudioID.mama_idle));
        SetupAudioItem(AudioController.GetAudioItem(AudioID.mama_idle_alert));
    }

    /// <summary>
    /// Spatial blend 1 makes the sound fully 3D, so it fades out toward mamaEmitRange.
    /// </summary>
    private void SetupAudioItem(AudioItem item) {
        item.overrideAudioSourceSettings = true;
        item.audioSource_MaxDistance = mamaEmitRange;
        item.spatialBlend = 1.0f;
    }

    void OnJumpscareFinished() {
        GameManager.OnLevelRestart();
    }

    #region State Machine
    public MamaState GetCurrentState() {
        return currentState;
    }

    public void SetState(MamaState newState, bool forceState = false) {
        if(freezeStateSetting) {
            return;
        }
        
        // Re-entering the current state is skipped unless forced; when forced, that state's exit
        // and enter hooks both run.
        if(currentState == newState && !forceState) return;
        Debug.Log("Mama entering state: " + newState);
        MamaState prevState = currentState;
        // The old state's exit hook runs before currentState changes and the new state's enter
        // hook after it, and OnEnterPatrol receives the previous state.
        switch(currentState) {
            case MamaState.INACTIVE:
                OnExitInactive();
                break;
            case MamaState.PATROL:
                OnExitPatrol();
                break;
            case MamaState.TRAVEL:
                OnExitTravel();
                break;
        }
        currentState = newState;
        switch(newState) {
            case MamaState.INACTIVE:
                OnEnterInactive();
                break;
            case MamaState.PATROL:
                OnEnterPatrol(prevState);
                break;
            case MamaState.TRAVEL:
                OnEnterTravel();
                break;
            default:
                Debug.LogError("No implementation for MamaState: " + newState);
                break;
        }
    }

    void OnEnterInactive() {
        mama.SetActive(false);
        ResetInternalState();
    }

    void OnExitInactive() {
        mama.SetActive(true);
        ResetInternalState();
    }

    void ResetInternalState() {
        moveCloseFailCounter = 0;
        currentAlertTimer = 0.0f;
        lastNoiseTimer = 0.0f;
    }

    void OnEnterPatrol(MamaState prevState) {
        AudioController.Play(AudioID.mama_idle, mama.transform);
        // Coming from TRAVEL means Mama has just reappeared, so the arrival run sound also plays.
        if(prevState == MamaState.TRAVEL && mamaScript.currentPatrolNode != null) {
            AudioController.Play(AudioID.mama_run_enter, mama.transform.position, null);
        }
    }

    void OnExitPatrol() {

    }

    void OnEnterTravel() {
        currentTravelTime = UnityEngine.Random.Range(travelTimeMin, travelTimeMax);
        // Mama is hidden for the whole trip, and the run sound plays where she left.
        mama.SetActive(false);
        AudioController.Play(AudioID.mama_run, mama.transform.position, null);
    }

    void OnExitTravel() {
        mama.SetActive(true);
    }
    #endregion

    public void QuickMama() {
        mamaScript.QuickMama(true);
    }

    void SetAlert() {
        if(mamaScript == null) return;
        // The timer is reset to full even when an alert is already running.
        currentAlertTimer = alertTimerMax;
        mamaScript.QuickMama(true);
        mamaScript.MaxPatrolTime();
        AudioController.Play(AudioID.mama_alert_enter, mama.transform);
        AudioController.Play(AudioID.mama_idle_alert, mama.transform);
        if(!AudioController.IsPlaying(AudioID.music_sting_alert)) AudioController.Play(AudioID.music_sting_alert, RM.fpsController.transform);
        AudioController.Play(AudioID.mama_bark, RM.fpsController.transform, 3.0f, 1.2f, 0.0f);
        // Without a node the start distance is 0, so the 75% check in BaseBehavior can never pass.
        if(mamaScript.currentPatrolNode != null) {
            startAlertDistance = Vector3.Distance(RM.fpsController.transform.position, mamaScript.currentPatrolNode.transform.position);
        } else {
            startAlertDistance = 0.0f;
        }
    }

    void StopAlert() {
        AudioController.Stop(AudioID.mama_idle_alert);
        mamaScript.QuickMama(false);
    }

    #region Behavior Logic
    void RunBehavior() {
        // BaseBehavior runs in every state, INACTIVE and TRAVEL included.
        BaseBehavior();
        switch(currentState) {
            case MamaState.INACTIVE:
                break;
            case MamaState.PATROL:
                PatrolBehavior();
                break;
            case MamaState.TRAVEL:
                TravelBehavior();
                break;
            default:
                Debug.LogError("No behavior set for MamaState: " + currentState);
                break;
        }
        // The alert stops once, when its timer runs out, so quick mode set by other means lasts.
        if(currentAlertTimer > 0.0f) {
            currentAlertTimer -= Time.deltaTime;
            if(currentAlertTimer <= 0.0f) {
                StopAlert();
            }
        }
    }

    void BaseBehavior() {
        // Everything below needs Mama on a node, so nothing happens before her first move.
        if(mamaScript.currentPatrolNode == null) return;

        if(lastNoiseTimer > 0.0f) {
            lastNoiseTimer -= Time.deltaTime;
            if(currentAlertTimer > 0.0f) {
                // At the moment the cooldown ends during an alert, the closeness check runs. For
                // example, an alert that began at 12 units kills a player now under 9 units whom
                // Mama can see.
                if(lastNoiseTimer <= 0.0f) {
                    float dist = Vector3.Distance(RM.fpsController.transform.position, mamaScript.currentPatrolNode.transform.position);
                    if(startAlertDistance*0.75f > dist && mamaScript.CanMamaSeePlayer()) {
                        RequestJumpscareDeath();
                        return;
                    }
                }
            }
        }
        // A flashlight aimed at Mama is killed; one that is only near her flickers.
        if(mamaScript.IsFlashlightOnMama(true)) {
            RM.flashlight.KillLight(true);
        } else {
            if(mamaScript.IsFlashlightNearMama()) {
                RM.flashlight.RequestFlicker();
            }
        }

        // The touch kill only applies while Mama is shown on a node, that is, in PATROL.
        if(currentState != MamaState.INACTIVE && currentState != MamaState.TRAVEL) {
            float dist = Vector3.Distance(RM.fpsController.transform.position, mamaScript.currentPatrolNode.transform.position);
            if(dist <= mamaTouchKillDist && mamaScript.currentPatrolNode.IsPlayerVisible()) {
                RequestJumpscareDeath(true);
            }
        }
    }

    public void RequestJumpscareDeath(bool immediate = false) {
        if(debugJumpscareOn) {
            // If the player can't see Mama's node, the delayed run-up is skipped and the jumpscare
            // plays at once.
            if(mamaScript.currentPatrolNode != null && !mamaScript.currentPatrolNode.IsVisibleToPlayer()) {
                immediate = true;
            }
            // The state becomes INACTIVE before the lock, so Mama is hidden and stays hidden.
            SetState(MamaState.INACTIVE);
            freezeStateSetting = true;
            if(!immediate) {
                StartCoroutine(JumpscareRoutine());
            } else {
                AudioController.Stop(AudioID.mama_music);
                RM.tattletail.ShutUp();
                RM.jumpscare.DoJumpscare(OnJumpscareFinished);
            }
        } else {
            Debug.Log("JUMPSCARE!");
        }
    }

    IEnumerator JumpscareRoutine() {
        AudioController.Stop(AudioID.mama_music);
        // The delayed jumpscare has 1.5 s of quiet, then a run sound at the camera, then 0.2 to
        // 0.4 s more before it plays.
        yield return new WaitForSeconds(1.5f);
        AudioController.Play(AudioID.mama_run, Camera.main.transform, 10.0f, 0.0f, 0.0f);
        float waitTime = UnityEngine.Random.Range(0.2f, 0.4f);
        yield return new WaitForSeconds(waitTime);
        RM.tattletail.ShutUp();
        RM.jumpscare.DoJumpscare(OnJumpscareFinished);
    }

    public bool IsOnAlert() {
        return currentAlertTimer > 0.0f;
    }

    void PatrolBehavior() {
        // Leaving a node needs Mama to be ready and the alert timer to be at or under
        // minAlertMoveTime.
        if(mamaScript.ShouldMoveToNewNode() && currentAlertTimer <= minAlertMoveTime) {
            SetState(MamaState.TRAVEL);
        }
        // All three needs at zero or below also kill; this is checked every frame, but only in
        // PATROL.
        if(RM.tattletail.GetNeeds().GetBattery() <= 0.0f &&
        RM.tattletail.GetNeeds().GetHunger() <= 0.0f &&
        RM.tattletail.GetNeeds().GetDirtiness() <= 0.0f) {
            RequestJumpscareDeath();
        }
    }

    void TravelBehavior() {
        currentTravelTime -= Time.deltaTime;
        if(currentTravelTime <= 0.0f) {
            SetState(MamaState.PATROL);
            // SetState runs before MoveToNode, so OnEnterPatrol still sees the node Mama left, and
            // that node is excluded from the pick.
            mamaScript.MoveToNode(GetRandomValidPatrolNode(mamaScript.currentPatrolNode));
        }
    }
    #endregion

    PatrolNode GetRandomValidPatrolNode(PatrolNode nodeToIgnore = null, bool initialSpawn=false) {

        // Basement logic
        bool aboveGround = IsAboveGround(RM.fpsController.transform.position);
        // True when any node shares the player's level; only then are other-level nodes skipped,
        // so a level with no nodes still picks from all of them.
        bool basementException = false;
        for(int i = 0; i < currentPatrolNodeSet.patrolNodes.Count; i++) {
            if(aboveGround == IsAboveGround(currentPatrolNodeSet.patrolNodes[i].transform.position)) {
                basementException = true;
                break;
            }
        }

        nodes.Clear();
        interestingNodes.Clear();
        interestingNodesSecondary.Clear();
        hearingRangeNodes.Clear();
        // close to player while not visible is the highest priority node
        float dist;
        float minPlayerDist = float.PositiveInfinity;
        PatrolNode closestNodeToPlayer = null;
        for(int i = 0; i < currentPatrolNodeSet.patrolNodes.Count; i++) {
            if(basementException && aboveGround != IsAboveGround(currentPatrolNodeSet.patrolNodes[i].transform.position)) continue;
            if(currentPatrolNodeSet.patrolNodes[i] == nodeToIgnore) continue;
            dist = Vector3.Distance(currentPatrolNodeSet.patrolNodes[i].transform.position, RM.fpsController.transform.position);
            // A closest node must be more than mamaTouchKillDist + 1 from the player (3 with the
            // defaults), which keeps it outside touch-kill range.
            if(dist < minPlayerDist && dist > mamaTouchKillDist+1.0f && currentPatrolNodeSet.patrolNodes[i].IsPlayerVisible()) {
                minPlayerDist = dist;
                closestNodeToPlayer = currentPatrolNodeSet.patrolNodes[i];
            }

            // The interesting list is only filled during an alert.
            if(currentAlertTimer > 0.0f) {
                if(dist <= alertMaxMoveDistance) {
                    interestingNodes.Add(currentPatrolNodeSet.patrolNodes[i]);
                }
            }

            // Each node lands in exactly one of the secondary and plain lists, split at
            // maxPlayerDistRange.
            if(dist <= maxPlayerDistRange) {
                interestingNodesSecondary.Add(currentPatrolNodeSet.patrolNodes[i]);
            } else {
                nodes.Add(currentPatrolNodeSet.patrolNodes[i]);
            }
            // Only whether this list is empty is used: it tells whether any movable node lies
            // within striking distance.
            if(dist <= PatrolNode.GetStrikingDistance() && IsNodeValidForMove(currentPatrolNodeSet.patrolNodes[i])) {
                hearingRangeNodes.Add(currentPatrolNodeSet.patrolNodes[i]);
            }
        }

        // With no movable node in range, Mama is forced onto the closest node after
        // moveCloseForceMin misses in a row, and the noise cooldown is cleared. Any pick with such
        // a node present, or with no closest node, resets the count.
        if(hearingRangeNodes.Count == 0 && closestNodeToPlayer != null && !initialSpawn) {
            if(moveCloseFailCounter >= moveCloseForceMin) {
                if(closestNodeToPlayer.IsPlayerVisible()) {
                    RM.flashlight.KillLight(true);
                    if(!AudioController.IsPlaying(AudioID.music_sting_alert)) AudioController.Play(AudioID.music_sting_alert, RM.fpsController.transform);
                }
                lastNoiseTimer = 0.0f;
                moveCloseFailCounter = 0;
                return closestNodeToPlayer;
            } else {
                moveCloseFailCounter += 1;
            }
        } else {
            moveCloseFailCounter = 0;
        }

        // Shuffling turns ChooseSubNode's first-valid scan into a random valid pick.
        MathUtil.ShuffleList(ref nodes);
        MathUtil.ShuffleList(ref interestingNodes);
        MathUtil.ShuffleList(ref interestingNodesSecondary);

        PatrolNode chosenNode = null;
        // An initial spawn tries far nodes first, then near ones; if both fail it logs an error
        // and continues with the normal order.
        if(initialSpawn) {
            chosenNode = ChooseSubNode(nodes);
            if(chosenNode == null) chosenNode = ChooseSubNode(interestingNodesSecondary);
            if(chosenNode != null) return chosenNode;
            Debug.LogError("Could not find an appropriately far away initial spawn node.");
        }
        // Half the time, interesting nodes from which the player is visible are tried first.
        bool prioritizeInterestingNode = UnityEngine.Random.value > 0.5f;
        if(prioritizeInterestingNode) {
            chosenNode = ChooseSubNode(interestingNodes, true);
            if(chosenNode == null) chosenNode = ChooseSubNode(interestingNodesSecondary, true);
        }
        // Next come the lists without the line-of-sight condition, nearer bands first.
        if(chosenNode == null) chosenNode = ChooseSubNode(interestingNodes);
        if(chosenNode == null) chosenNode = ChooseSubNode(interestingNodesSecondary);
        if(chosenNode == null) chosenNode = ChooseSubNode(nodes);
        if(chosenNode == null) {
            // The last resort ignores validity and needs the set to hold at least one node.
            chosenNode = currentPatrolNodeSet.patrolNodes[0];
            Debug.LogWarning("Couldn't find a valid patrol node. Falling back to 0.");
        }
        return chosenNode;
    }

    /// <summary>
    /// Returns the first valid node in list order, or null for an empty or fully invalid list.
    /// </summary>
    PatrolNode ChooseSubNode(List<PatrolNode> candidateNodes, bool requireLOS=false) {
        for(int i = 0; i < candidateNodes.Count; i++) {
            if(!IsNodeValidForMove(candidateNodes[i], requireLOS)) continue;
            return candidateNodes[i];
        }
        return null;
    }

    bool IsNodeValidForMove(PatrolNode node, bool requireLOS=false) {
        // A node is barred if the player sees it or is close to it, or if it hasn't been unseen
        // long enough while the flashlight glows without shaking.
        if(node.IsVisibleToPlayer() || 
        node.IsCloseToPlayer() || 
        (!node.HasBeenInvisibleLongEnough() &&
        !RM.flashlight.IsShaking() &&
        RM.flashlight.IsGlowing())) return false;

        if(requireLOS && !node.IsPlayerVisible()) return false;
        return true;
    }
}
