/// <summary>
/// Progress steps for Tutorial1 after a None start; declaration order fixes integer values, so
/// inserting a step renumbers later ones.
/// </summary>
public enum Tutorial1_CurrentState
{
    None,
    Awake, TalkAboutToon, TalkedAboutToon, EquippedCloak, 
    EnterBalcony, EquippedCigarette, Smoke, SmokeThrowCigarette, 
    TalkLastTime, TalkedLastTime, Jumped, Ground, TalkGirl, TalkedGirl,
    SmokeOutside, SmokedOutside, TalkWatermelon, TalkedWatermelon, KillHer, KilledHer,
    SmokeTutorial, End
}
