/*
 * Holds references to UI and effect prefabs loaded from Resources. Load is a coroutine that fills
 * the fields one prefab per frame. It must run to completion, for example through StartCoroutine,
 * before any field is read. Until then the fields it has not reached are null. Resources.Load also
 * returns null when a path has no matching asset, so a missing prefab shows up only as a null
 * field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UIResources
{
    /// <summary>
    /// Each field is assigned exactly once inside Load, from a fixed path relative to a Resources
    /// folder.
    /// </summary>
    public GameObject AchievementViewPrefab;
    public GameObject BurnOnStakePopupPrefab;
    public GameObject CategoryCapViewPrefab;
    public GameObject ConfessionaryPrefab;
    public GameObject ConfessionChallengeViewPrefab;
    public GameObject CreditsPrefab;
    public GameObject DayEndPopupPrefab;
    public GameObject DayEndPrefab;
    public GameObject EndGamePrefab;
    public GameObject EndSeasonPrefab;
    public GameObject FamilyViewPrefab;
    public GameObject HardResetConfirmationPrefab;
    public GameObject ImprovementPopupPrefab;
    public GameObject InfoPopupPrefab;
    public GameObject LedgerPrefab;
    public GameObject LetterPrefab;
    public GameObject MainMenuPrefab;
    public GameObject MissionViewPrefab;
    public GameObject NightPassingTransitionPrefab;
    public GameObject ParishViewPrefab;
    public GameObject PauseScreenPrefab;
    public GameObject SinCategoryHelpPrefab;
    public GameObject SocialPopupPrefab;
    public GameObject TavernViewPrefab;
    public GameObject TombstoneViewPrefab;
    public GameObject TopPanelPrefab;
    public GameObject VayaConDios;

    /// <summary>
    /// Confessionary skin prefabs, loaded from the same UI/Confessionary folder as the
    /// confessionary itself.
    /// </summary>
    public GameObject HouseSkinPrefab;
    public GameObject ChurchSkinPrefab;
    public GameObject AbbeySkinPrefab;
    public GameObject CathedralSkinPrefab;

    public GameObject CanvasParticlesPrefab;

    public GameObject AnimatedCoinPrefab;

    /// <summary>
    /// Pointer prefab for tutorials, loaded from UI/TutorialPointer.
    /// </summary>
    public GameObject TutorialPrefab;

    /// <summary>
    /// Debug screens, loaded last.
    /// </summary>
    public GameObject CheatsPrefab;
    public GameObject SituationWatcherPrefab;

    /// <summary>
    /// Each Resources.Load call is synchronous, but a yield follows almost every load. In total 36
    /// prefabs load across 35 yields, and control returns to Unity between frames.
    /// </summary>
    public IEnumerator Load()
    {
        AchievementViewPrefab = Resources.Load<GameObject>("UI/Achievements/AchievementsView");
        // Yielding null resumes the coroutine on the next frame. A caller that reads fields before
        // Load finishes sees only those already assigned.
        yield return null;

        BurnOnStakePopupPrefab = Resources.Load<GameObject>("UI/Popups/BurnOnStakePopup");
        yield return null;

        CategoryCapViewPrefab = Resources.Load<GameObject>("UI/Confessionary/CategoryCapView");
        yield return null;

        ConfessionaryPrefab = Resources.Load<GameObject>("UI/Confessionary/Confessionary");
        yield return null;

        ConfessionChallengeViewPrefab = Resources.Load<GameObject>("UI/Confessionary/ConfessionChallengeView");
        yield return null;

        CreditsPrefab = Resources.Load<GameObject>("UI/CreditsView");
        yield return null;

        DayEndPopupPrefab = Resources.Load<GameObject>("UI/Popups/DayEndingPopup");
        yield return null;

        DayEndPrefab = Resources.Load<GameObject>("UI/DayEnd/DayEndView");
        yield return null;

        EndGamePrefab = Resources.Load<GameObject>("UI/EndGameScreen");
        yield return null;

        EndSeasonPrefab = Resources.Load<GameObject>("UI/SeasonEnd/EndSeasonScreen");
        yield return null;

        FamilyViewPrefab = Resources.Load<GameObject>("UI/DayEnd/FamilyView");
        yield return null;

        HardResetConfirmationPrefab = Resources.Load<GameObject>("UI/Popups/HardResetConfirmationPopup");
        yield return null;

        ImprovementPopupPrefab = Resources.Load<GameObject>("UI/Popups/Improvement");
        yield return null;

        InfoPopupPrefab = Resources.Load<GameObject>("UI/Popups/InfoPopup");
        yield return null;
        
        LedgerPrefab = Resources.Load<GameObject>("UI/DayEnd/Ledger");
        yield return null;

        LetterPrefab = Resources.Load<GameObject>("UI/Popups/Letter");
        yield return null;

        MainMenuPrefab = Resources.Load<GameObject>("UI/MainMenu/MainMenu");
        yield return null;

        MissionViewPrefab = Resources.Load<GameObject>("UI/MissionView");
        yield return null;
        
        NightPassingTransitionPrefab = Resources.Load<GameObject>("UI/DayEnd/NightPassingTransition");
        yield return null;

        ParishViewPrefab = Resources.Load<GameObject>("UI/Progress/ParishView");
        yield return null;

        PauseScreenPrefab = Resources.Load<GameObject>("UI/PauseScreen");
        yield return null;

        SinCategoryHelpPrefab = Resources.Load<GameObject>("UI/Tutorials/SinCategoryHelp");
        yield return null;

        SocialPopupPrefab = Resources.Load<GameObject>("UI/Popups/SocialPopup");
        yield return null;

        TavernViewPrefab = Resources.Load<GameObject>("UI/Tavern/TavernView");
        yield return null;

        TombstoneViewPrefab = Resources.Load<GameObject>("UI/MainMenu/TombstoneView");
        yield return null;
        
        TopPanelPrefab = Resources.Load<GameObject>("UI/TopPanel/TopPanel");
        yield return null;

        VayaConDios = Resources.Load<GameObject>("UI/Popups/ExitConfirmationPopup");
        yield return null;

        HouseSkinPrefab = Resources.Load<GameObject>("UI/Confessionary/HouseSkin");
        yield return null;

        ChurchSkinPrefab = Resources.Load<GameObject>("UI/Confessionary/ChurchSkin");
        yield return null;

        AbbeySkinPrefab = Resources.Load<GameObject>("UI/Confessionary/AbbeySkin");
        yield return null;

        CathedralSkinPrefab = Resources.Load<GameObject>("UI/Confessionary/CathedralSkin");
        yield return null;

        // These three prefabs come from paths outside the confessionary folders; the particles
        // come from outside UI entirely.
        CanvasParticlesPrefab = Resources.Load<GameObject>("Effects/CanvasParticles/CanvasParticles");
        yield return null;

        AnimatedCoinPrefab = Resources.Load<GameObject>("UI/Coin");
        yield return null;

        TutorialPrefab = Resources.Load<GameObject>("UI/TutorialPointer");
        yield return null;

        // The two debug prefabs load in the same frame, with one yield after both.
        CheatsPrefab = Resources.Load<GameObject>("UI/Debug/CheatsScreen");
        SituationWatcherPrefab = Resources.Load<GameObject>("UI/Debug/SituationWatcherView");
        yield return null;
    }
}
