/// <summary>
/// Progress steps for Tutorial0 after a None start; declaration order fixes their integer values.
/// </summary>
public enum Tutorial0_CurrentState
{
    None,
    EnterApartments, TalkAboutWork, TalkedAboutWork, EnterBalcony,
    EquippedCigarette, Smoke, SmokeThrowCigarette, Smoked,
    SmokedInApartments, TalkAboutCapybaras, TalkedAboutCapybaras
}
