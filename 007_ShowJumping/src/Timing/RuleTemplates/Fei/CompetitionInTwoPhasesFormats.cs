/*
 * Lists competition-in-two-phases formats as bare names; members take implicit values 0 to 5 in
 * declaration order, so inserting or reordering members renumbers them.
 */
namespace ShowJumping.Timing.RuleTemplates.Fei
{
    public enum CompetitionInTwoPhasesFormats
    {

        P_5_1_NotAgainst_NotAgainst_SecondPhasePenaltiesThenFirstPhasePenalties,
        P_5_2_NotAgainst_Against_SecondPhasePenaltiesAndTimeThenFirstPhasePenalties,
        P_5_3_Against_Against_SecondPhasePenaltiesAndTimeThenFirstPhasePenaltiesAndTime,

        P_5_4_NotAgainst_TableC_SecondPhaseTotaltimeThenFirstPhasePenalties,
        P_5_5_Against_TableC_SecondPhaseTotaltimeThenFirstPhasePenaltiesAndTime,

        P_2_5_Special
    }

}
