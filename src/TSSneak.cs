/*
 * Switches the player's sneaking on or off as activate says, then continues with FireNext.
 */
using UnityEngine;

public class TSSneak : TSBaseScript {
    public bool activate = true;

    public override void FireAction()
    {
        Player player = Singleton<CharactersController>.Instance.player;
        player.Sneak(activate);
        FireNext();
    }
}
