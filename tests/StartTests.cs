/*
 * Checks that Root comes up with GameMain, Patching, AppView and each facade manager, and that a
 * second StartUp call adds no second AppView.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameMainStartsTheFacadeOnce()
    {
        GameObject root = Game.Root;

        Assert.NotNull(root.GetComponent<GameMain>());
        Assert.NotNull(root.GetComponent<Patching>());
        Assert.NotNull(root.GetComponent<AppView>());
        Assert.NotNull(AppFacade.Instance.LogMgr);
        Assert.NotNull(AppFacade.Instance.ABMgr);
        Assert.NotNull(AppFacade.Instance.ResMgr);
        Assert.NotNull(AppFacade.Instance.GetManager<DataManager>());
        Assert.NotNull(AppFacade.Instance.Localization);
        Assert.NotNull(AppFacade.Instance.NetworkMgr.GetComponent<WebSocketHandler>());
        Assert.NotNull(AppFacade.Instance.NetworkMgr.GetComponent<HttpNetworkHandler>());
        Assert.NotNull(AppFacade.Instance.LuaMgr);

        AppFacade.Instance.StartUp();
        Assert.Single(root.GetComponents<AppView>());
    }
}
