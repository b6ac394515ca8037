/*
 * Switches the game between the board and the bonsai screen. ShowInstant and ShowView both unlock
 * the store button when boxes are waiting, move the listed objects under the bonsai camera,
 * activate the bonsai and the button panel, and refresh the box stack. ShowInstant blurs
 * immediately and fades out a splash, while ShowView waits for an animated blur. HideView saves
 * and then undoes these steps. BackPressed routes back input to leaving either the store or the
 * tree, and m_viewingStore records which one applies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using DG.Tweening;
using Parse;

public class BonsaiViewController : Singleton<BonsaiViewController> {
    [SerializeField] Button m_wateringButton = null;
    [SerializeField] Button m_continueButton = null;
    [SerializeField] Button m_storeButton = null;
    [SerializeField] BonzaiController m_bonsaiController = null;
    [SerializeField] GameObject[] objectToMoveToBonsaiCamera = null;
    [SerializeField] Camera m_bonsaiCamera = null;
    [SerializeField] AnimationActivator m_buttonPanelActivator = null;
    [SerializeField] float m_inventoryPopupHeight = 1.2f;
    [SerializeField] BoxStackController m_boxStackController = null;
    [SerializeField] Animation m_cameraAnimation;
    [SerializeField] Image m_splashScreen;
    bool m_viewingStore = false;

    /// <summary>
    /// True only when at least one tile is growing and the saved water drop count is above zero.
    /// </summary>
    bool WateringButtonEnabled() {
        if (m_bonsaiController.GrowingTileCount() > 0 && Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops > 0) {
            return true;
        }
        return false;
    }

    public void ShowInstant() {
        Singleton<FullScreenBlur>.Instance.CaptureAndBlurInstant();
        if (Singleton<SaveDataManager>.Instance.GetSaveData().BoxesToOpen > 0) {
            Singleton<SaveDataManager>.Instance.GetSaveData().m_uiUnlocks.m_storeButton = true;
        }
        m_storeButton.gameObject.SetActive(Singleton<SaveDataManager>.Instance.GetSaveData().m_uiUnlocks.m_storeButton);
        Singleton<BoardButtonController>.Instance.SetVisitingTree();
        // At level 0 the back button is disabled after SetVisitingTree.
        if (Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiTreeData.currentLevel == 0) {
            Singleton<BoardButtonController>.Instance.SetBackButtonEnabled(false);
        }
        // Objects that have a CameraScaleLayer move through it; all others are reparented under
        // the bonsai camera. HideView moves them back to Camera.main the same way.
        foreach (var gameObj in objectToMoveToBonsaiCamera) {
            var scaleLayer = gameObj.GetComponent<CameraScaleLayer>();
            if (scaleLayer) {
                scaleLayer.MoveToCamera(m_bonsaiCamera);
            } else {
                gameObj.transform.parent = m_bonsaiCamera.transform;
            }
        }
        m_bonsaiCamera.gameObject.SetActive(true);
        m_bonsaiController.gameObject.SetActive(true);
        m_bonsaiController.ShowInstant();
        Singleton<BaseInventoryLogics>.Instance.SetPopupHeight(m_inventoryPopupHeight);
        Singleton<BaseInventoryLogics>.Instance.SetupForTileType(TileType.DefaultTile);
        m_buttonPanelActivator.gameObject.SetActive(true);
        // The splash fade and the box stack refresh run as coroutines, so ShowInstant returns
        // before either finishes.
        StartCoroutine(HideSplash());
        StartCoroutine(m_boxStackController.UpdateState());
    }

    IEnumerator HideSplash() {
        float t = 0;
        while (t < 1.0f) {
            // Alpha drops from 1 over 0.5 s. At 60 fps, t grows by about 0.033 per frame, so about
            // 30 frames pass before the splash is deactivated.
            t += Time.deltaTime / 0.5f;
            m_splashScreen.SetAlpha(1-t);
            yield return null;
        }
        m_splashScreen.gameObject.SetActive(false);
    }

    public void ShowStore() {
        // Set first, so BackPressed sends the next back input to HideStore.
        m_viewingStore = true;
        m_cameraAnimation.Play("ShowStore");
        m_buttonPanelActivator.Hide(0);
        Singleton<BaseInventoryLogics>.Instance.HideInventory();
    }

    public IEnumerator HideStore() {
        m_cameraAnimation.Play("HideStore");
        m_viewingStore = false;
        m_buttonPanelActivator.gameObject.SetActive(true);
        Singleton<BaseInventoryLogics>.Instance.ShowInventory();
        // Waits 0.7 s after the camera animation starts, then runs the box stack update to
        // completion.
        yield return new WaitForSeconds(0.7f);
        yield return m_boxStackController.UpdateState();
    }

    public IEnumerator ShowView()  {
        Singleton<BoardButtonController>.Instance.SetBackButtonEnabled(true);
        Singleton<BoardButtonController>.Instance.DeactivateChestHint();
        Singleton<InventoryDatasource>.Instance.HideBoxOpenHint();
        if (Singleton<SaveDataManager>.Instance.GetSaveData().BoxesToOpen > 0) {
            Singleton<SaveDataManager>.Instance.GetSaveData().m_uiUnlocks.m_storeButton = true;
        }
        m_storeButton.gameObject.SetActive(Singleton<SaveDataManager>.Instance.GetSaveData().m_uiUnlocks.m_storeButton);
        // The blur finishes before the view's objects are moved and shown.
        yield return Singleton<FullScreenBlur>.Instance.CaptureAndBlurBackground(false);
        foreach (var go in objectToMoveToBonsaiCamera) {
            var scaleLayer = go.GetComponent<CameraScaleLayer>();
            if (scaleLayer) {
                scaleLayer.MoveToCamera(m_bonsaiCamera);
            } else {
                go.transform.parent = m_bonsaiCamera.transform;
            }
        }
        m_bonsaiCamera.gameObject.SetActive(true);
        m_bonsaiController.gameObject.SetActive(true);
        m_bonsaiController.Show();
        Singleton<BaseInventoryLogics>.Instance.SetPopupHeight(m_inventoryPopupHeight);
        Singleton<BaseInventoryLogics>.Instance.SetupForTileType(TileType.DefaultTile);
        m_buttonPanelActivator.gameObject.SetActive(true);
        yield return m_boxStackController.UpdateState();
    }

    public IEnumerator HideView() { 
        // While the box stack is animating, the coroutine ends without doing anything and the view
        // stays open.
        if (!m_boxStackController.IsAnimating()) {
            // Finished tiles are picked before Save, so the saved data includes them.
            yield return m_bonsaiController.PickTilesIfAnyDone();
            Singleton<SaveDataManager>.Instance.Save();
            m_bonsaiController.Hide();
            yield return new WaitForSeconds(0.2f);
            Singleton<BaseInventoryLogics>.Instance.HideInventory();
            m_buttonPanelActivator.Hide(0);
            // Restores the board's popup height in place of the m_inventoryPopupHeight set on
            // show.
            Singleton<BaseInventoryLogics>.Instance.SetPopupHeight(0.6f);
            yield return Singleton<FullScreenBlur>.Instance.AnimateOutBlur(0.5f);
            m_bonsaiCamera.gameObject.SetActive(false);
            m_bonsaiController.gameObject.SetActive(false);
            foreach (var go in objectToMoveToBonsaiCamera) {
                var scaleLayer = go.GetComponent<CameraScaleLayer>();
                if (scaleLayer) {
                    scaleLayer.MoveToCamera(Camera.main);
                } else {
                    go.transform.parent = Camera.main.transform;
                }
            }
            Singleton<WorldLoader>.Instance.GetCurrentRoom().HintFirstRoom();
            Singleton<BoardButtonController>.Instance.BackFromTree();
        }
    }

    public IEnumerator CloseSequenceAfterFirstLevelUp() {
        yield return m_bonsaiController.FadeOutWelcomeText();
        yield return m_bonsaiController.ShowWelcomeTextWithMessage("We grow when\nwe wander.");
        yield return new WaitForSeconds(2.0f);
        // The final fade runs alongside HideView instead of before it.
        StartCoroutine(m_bonsaiController.FadeOutWelcomeText());
        yield return HideView();
    }

    public void BackPressed() {
        // Ignored while the camera is animating or a popup is open, and outside the store while
        // boxes are animating; the store may be left as its bought boxes count up.
        if ((m_boxStackController.IsAnimating() && !m_viewingStore) || m_cameraAnimation.isPlaying || Singleton<PopupController>.Instance.IsVisible()) {
            return;
        }
        if (m_viewingStore) {
            StartCoroutine(HideStore());
        } else {
            StartCoroutine(HideView());
        }
    }
}
