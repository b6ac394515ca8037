/*
 * Runs the on-screen back, undo and tree buttons and the water-drop counter as a singleton that
 * listens to focus changes from FocusableManager. It keeps the currently focused Focusable and,
 * when that is a LoadedBoard, the board's BoardLogic and PlinthController, so undo and back act on
 * the right target. A visitingTree flag switches the back button between leaving the focused board
 * or door and stepping back out of the bonsai view. Start waits for SystemLoader before
 * registering, so no focus callback or save-data read happens before the system is initialised.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;

public class BoardButtonController : Singleton<BoardButtonController>, IFocusListener {
    /// <summary>
    /// Object shown as the chest hint; the hint hand is also placed on its transform.
    /// </summary>
    [SerializeField]
    private AnimationActivator m_treeHintActivator;

    public Button undoButton;
    public Button backButton;

    private BoardLogic m_boardLogic;

    private DoorController m_doorController;

    private PlinthController m_plinthController;

    private Focusable m_focused;

    public Button treeButton;
    public Text waterCounter;

    /// <summary>
    /// True from SetVisitingTree or PressedTree until BackFromTree; while set, PressedBack goes to
    /// BonsaiViewController instead of leaving the focusable.
    /// </summary>
    private bool visitingTree;

    private int m_currentWaterDrops;

    /// <summary>
    /// Loop flag for TapHintCoroutine, checked only at the start of each pass, so clearing it in
    /// PressedTree ends the loop after the current pass.
    /// </summary>
    private bool m_showHint;

    public int CurrentWaterDrops {
        get {
            return m_currentWaterDrops;
        }
        // The label is rewritten on every set, so waterCounter must be assigned before the first
        // assignment, including the one in Start.
        set {
            m_currentWaterDrops = value;
            waterCounter.text = value.ToString();
        }
    }

    /// <summary>
    /// Polls once per frame until SystemLoader is initialised, then registers for focus events and
    /// loads the saved drop count through the setter so the label shows it.
    /// </summary>
    private System.Collections.IEnumerator Start() {
        while(!Fenlera.Singleton<SystemLoader>.Instance.IsInitialised()) {
            yield return null;
        }

        Fenlera.Singleton<FocusableManager>.Instance.RegisterListener(this);

        CurrentWaterDrops = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops;
    }

    public void SetTreeButtonVisible(bool visible) {
        treeButton.interactable = visible;
    }

    public void ActivateChestHint(bool showHand = false) {
        m_treeHintActivator.gameObject.SetActive(true);

        if(showHand) {
            m_showHint = true;
            StartCoroutine(TapHintCoroutine());
        }
    }

    /// <summary>
    /// Each pass resets the hand animation, waits a frame, places the hand on the hint object with
    /// a fixed tilt and a scale of 30, calls Hide, waits until IsShowing is false, then pauses 0.8
    /// seconds before the next pass.
    /// </summary>
    private System.Collections.IEnumerator TapHintCoroutine() {
        while(m_showHint) {
            HintHand.Instance.ResetAnimation();
            yield return null;
            HintHand.Instance.Show(m_treeHintActivator.transform, Vector3.zero);
            HintHand.Instance.transform.localRotation = Quaternion.Euler(-80f, 0f, 0f);
            HintHand.Instance.transform.localScale = Vector3.one * 30f;

            HintHand.Instance.Hide();

            while(HintHand.Instance.IsShowing()) {
                yield return null;
            }

            yield return new WaitForSeconds(0.8f);
        }
    }

    public void DeactivateChestHint() {
        m_treeHintActivator.Hide(0f);
    }

    private void Update() {
        // GetKeyDown is true only on the frame the key goes down, so a held key goes back once.
        if(Input.GetKeyDown(KeyCode.Escape) && backButton.interactable) {
            PressedBack();
        }
    }

    /// <summary>
    /// The tree view takes precedence; otherwise only a door or a board is left through
    /// FocusableManager, and any other focusable, or none, makes this do nothing.
    /// </summary>
    public void PressedBack() {
        if(visitingTree) {
            Fenlera.Singleton<BonsaiViewController>.Instance.BackPressed();
            return;
        }

        if(m_focused is DoorController) {
            Fenlera.Singleton<FocusableManager>.Instance.OnFocusableLeft();
        }

        if (m_focused is LoadedBoard) {
            Fenlera.Singleton<FocusableManager>.Instance.OnFocusableLeft();
        }
    }

    public void PressedUndo() {
        if(m_boardLogic != null) {
            m_boardLogic.UndoPlacedTiles();
            // Through SetUndoEnabled this also makes back interactable again.
            SetUndoEnabled(false);
        }
    }

    /// <summary>
    /// With a focusable held this asks the manager to complete it; with nothing focused it rewards
    /// tiles with the arguments 5 and 0.
    /// </summary>
    public void PressedUnlock() {
        if(m_focused != null) {
            Fenlera.Singleton<FocusableManager>.Instance.DebugCompleteCurrentFocused();
        } else {
            Fenlera.Singleton<TileGiftManager>.Instance.RewardTiles(5, 0);
        }
    }

    /// <summary>
    /// Puts the buttons into tree mode without opening the view, unlike PressedTree; raycastTarget
    /// is turned off so the disabled undo image stops catching taps.
    /// </summary>
    public void SetVisitingTree() {
        visitingTree = true;

        backButton.gameObject.SetActive(true);

        undoButton.interactable = false;
        backButton.interactable = true;

        undoButton.image.raycastTarget = false;

        treeButton.interactable = false;
    }

    public void PressedTree() {
        m_showHint = false;

        // Since SetUndoEnabled(true) makes back non-interactable, the tree cannot be opened on a
        // board while undo is on offer. The focusable is only told it was left, not left through
        // the manager, so m_focused stays set for BackFromTree.
        if (backButton.interactable || m_focused == null) {
            if (m_focused != null) {
                m_focused.FocusableWasLeft();
            }

            backButton.gameObject.SetActive(true);

            undoButton.interactable = false;
            backButton.interactable = true;

            undoButton.image.raycastTarget = false;

            treeButton.interactable = false;

            StartCoroutine(BonsaiViewController.Instance.ShowView());

            visitingTree = true;
        }
    }

    /// <summary>
    /// A focusable still held is re-selected, and a LoadedBoard then re-enables back itself; with
    /// none, the back button is hidden.
    /// </summary>
    public void BackFromTree() {
        visitingTree = false;

        treeButton.interactable = true;

        if(m_focused != null) {
            m_focused.FocusableWasSelected();
        } else {
            backButton.interactable = false;
            backButton.gameObject.SetActive(false);
        }
    }

    public void SetBackButtonEnabled(bool enabled) {
        backButton.interactable = enabled;
    }

    /// <summary>
    /// Undo and back are kept opposite. The check means a repeated call with the same value leaves
    /// back alone, so a back state set through SetBackButtonEnabled survives, e.g.
    /// SetUndoEnabled(false) while undo is already off changes nothing.
    /// </summary>
    public void SetUndoEnabled(bool enabled) {
        if(undoButton.interactable != enabled) {
            backButton.interactable = !enabled;
            undoButton.interactable = enabled;
            undoButton.image.raycastTarget = enabled;
        }
    }

    /// <summary>
    /// Hides both buttons and drops the board references; the single yield fits the listener's
    /// coroutine signature.
    /// </summary>
    public System.Collections.IEnumerator OnFocusableLeft() {
        backButton.gameObject.SetActive(false);
        undoButton.gameObject.SetActive(false);

        m_boardLogic = null;
        m_focused = null;
        m_plinthController = null;

        yield return null;
    }

    /// <summary>
    /// Only visibility is set here: a board shows back and undo and caches its logic and plinth, a
    /// door shows back only; interactable states are left to other calls.
    /// </summary>
    public System.Collections.IEnumerator OnFocusableSelected(Focusable focused) {
        m_focused = focused;

        if(m_focused is LoadedBoard) {
            m_boardLogic = (focused as LoadedBoard).GetLocics();
            m_plinthController = (focused as LoadedBoard).GetPlinth();

            backButton.gameObject.SetActive(true);
            undoButton.gameObject.SetActive(true);
        }

        if (m_focused is DoorController) {
            m_doorController = m_focused as DoorController;
            backButton.gameObject.SetActive(true);
        }

        yield return null;
    }
}
