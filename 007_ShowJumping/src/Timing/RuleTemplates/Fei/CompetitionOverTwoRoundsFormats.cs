/*
 * Formats and placings for competitions over two rounds, each enum numbered implicitly from 0 in
 * declaration order, so inserting a member shifts the values of those after it.
 */
namespace ShowJumping.Timing.RuleTemplates.Fei
{
    public enum CompetitionOverTwoRoundsFormats
    {
        P_3_1_Againt_NotAgainst_JumpOff,
        P_3_2_NotAgainst_NotAgainst_JumpOff,
        P_3_3_1_Against_Against_NoJumpOff,
        P_3_3_2_NotAgainst_Against_NoJumpOff,
        P_3_4_1_Against_Against_JumpOff,
        P_3_4_2_NotAgainst_Against_JumpOff
    }




    public enum CompetitionOverTwoRoundsPlacings
    {
        P_4_1_JumpOff_BothRoundsPenalties_FirstRoundTime,
        P_4_2_JumpOff_BothRoundsPenalties,
        P_4_3_BothRoundsPenalties_SecondRoundTime,
        P_4_4_JumpOff_BothRoundsPenalties_SecondRoundTime,
    }

}
