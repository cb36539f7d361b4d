/*
 * Runs a fixed sequence of game native calls against one ped, with every call naming its native by
 * a raw 64-bit hash and passing literal arguments. The ped is the only input, and the method reads
 * or writes no other state. There is no branching, so the same calls always run in the same order.
 * Several runs of calls reuse one hash while an index argument steps through a consecutive range:
 * 0 to 11, 0 to 12 twice, and 0 to 19. Each such run therefore reaches every index in its range
 * with fixed values.
 */
namespace TheGoochGarage.GarageHeist.Missions
{
    public partial class HeistMission104 : Mission
    {
        /// <summary>
        /// The method takes the ped as its only input and returns nothing. It does not check the
        /// ped before use, and every native call below receives the same ped as its first argument.
        /// No call's result is read, so the caller gets no signal about whether any step took
        /// effect.
        /// </summary>
        public void GetVivOutfit(GTA.Ped NonCutscene)
        {
            // The hash literal is negative and GTA.Native.Hash has an unsigned underlying type, so
            // the constant cast only compiles inside unchecked. The cast keeps the bit pattern
            // unchanged. This call is the only one that passes three floats and a bool after its
            // ints. Each InputArgument keeps the C# type it was built from, so 0.0f must stay a
            // float and false must stay a bool.
            GTA.Native.Function.Call(unchecked((GTA.Native.Hash)(-7776342666958814466L)), (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)44, (GTA.Native.InputArgument)27, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0.0f, (GTA.Native.InputArgument)0.0f, (GTA.Native.InputArgument)0.0f, (GTA.Native.InputArgument)false);
            // This is a single call with two int arguments after the ped (19 and 0). Its hash is
            // positive, so it needs no unchecked cast.
            GTA.Native.Function.Call((GTA.Native.Hash)5548371331445766729L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)19, (GTA.Native.InputArgument)0);
            // This is a single call that passes one int flag (1) after the ped.
            GTA.Native.Function.Call((GTA.Native.Hash)5815670529632284639L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)1);
            // This starts a run of twelve calls on one hash, with the index argument going 0, 1, 2
            // … 11 in order. Each index gets its own three values, so to change one index, edit
            // only its line. For example, index 3 receives 38, 0, 1.
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            // The -1 is wrapped in parentheses because C# would read (GTA.Native.InputArgument)-1
            // as a subtraction, not a cast, when the cast type is not a keyword.
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)(-1), (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            // Index 2 is the only call in this run whose last argument is 2; the other eleven pass
            // 1.
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)2);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)3, (GTA.Native.InputArgument)38, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)4, (GTA.Native.InputArgument)24, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)5, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)6, (GTA.Native.InputArgument)10, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            // Index 7 is the only call in this run with a nonzero third argument (2). All other
            // indices pass 0 there.
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)7, (GTA.Native.InputArgument)29, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)1);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)8, (GTA.Native.InputArgument)31, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)9, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)10, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            // This is index 11, the last of the run. Each index 0 through 11 appears exactly once,
            // so no index is set twice.
            GTA.Native.Function.Call((GTA.Native.Hash)2750315038012726912L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)11, (GTA.Native.InputArgument)32, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)1);
            // This starts a run of thirteen calls on a second hash, with the index going from 0 to
            // 12. Each call passes three ints after the index. Most indices get all zeros. The
            // exceptions are indices 1 and 2, which get 1, 19, 0; indices 4, 5 and 8, which get 2,
            // 0, 0; and index 10, which gets 1, 0, 0.
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            // Indices 1 and 2 are the only ones in this run with a nonzero third value (19). The
            // two lines must match if the values are meant to stay paired.
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)19, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)19, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)3, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)4, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)5, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)6, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)7, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)8, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)9, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)10, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)11, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            // This is index 12, the last of this run. It passes all zeros, like most indices here.
            GTA.Native.Function.Call((GTA.Native.Hash)5295097686177659218L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)12, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            // This starts a run of twenty calls on a third hash, with the index going from 0 to
            // 19. Every index receives the same value, 0.0f. The f suffix makes each argument a
            // float rather than a double or an int.
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)3, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)4, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)5, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)6, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)7, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)8, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)9, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)10, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)11, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)12, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)13, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)14, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)15, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)16, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)17, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)18, (GTA.Native.InputArgument)0.0f);
            // This is index 19, the last of the twenty. Adding or removing a line here changes
            // which indices are reached, because the range is written out line by line rather than
            // looped.
            GTA.Native.Function.Call((GTA.Native.Hash)8189164646475760798L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)19, (GTA.Native.InputArgument)0.0f);
            // This starts a run of thirteen calls on a fourth hash, with the index going from 0 to
            // 12. Each call passes two further values, all zero.
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)1, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)2, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0.0f);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)3, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)4, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)5, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)6, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)7, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)8, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)9, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)10, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)11, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            // This is index 12, the end of the fourth run. All four indexed runs finish before the
            // two single calls that follow.
            GTA.Native.Function.Call((GTA.Native.Hash)5256907375973354526L, (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)12, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)0);
            // This call takes only the ped and no other argument. Its hash is negative, so the
            // cast again needs unchecked.
            GTA.Native.Function.Call(unchecked((GTA.Native.Hash)(-3635964867217379578L)), (GTA.Native.InputArgument)NonCutscene);
            // This is the final call, with a negative hash and the values 0, 50, 0, true and 0
            // after the ped. The method returns straight after it.
            GTA.Native.Function.Call(unchecked((GTA.Native.Hash)(-7838678542154536097L)), (GTA.Native.InputArgument)NonCutscene, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)50, (GTA.Native.InputArgument)0, (GTA.Native.InputArgument)true, (GTA.Native.InputArgument)0);
        }
    }
}
