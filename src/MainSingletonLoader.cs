/// <summary>
/// On start, this caches the four singleton instances, which also makes each one get created or
/// fetched. It instantiates the popup manager prefab only when no object tagged "popupManager"
/// exists, so a scene that already has one does not get a second.
/// </summary>
public class MainSingletonLoader : UnityEngine.MonoBehaviour {
    private PhotonNetworkController _networkController;

    private GameDataHandler _dataHandler;

    private CaldeniaServerManager _serverManager;

    private AnalyticsManager _analyticsManager;

    public UnityEngine.GameObject _popupManagerPrefab;

    public MainSingletonLoader() {
    }

    private void Start() {
        _networkController = Singleton<PhotonNetworkController>.Instance;
        _dataHandler = Singleton<GameDataHandler>.Instance;
        _serverManager = Singleton<CaldeniaServerManager>.Instance;
        _analyticsManager = Singleton<AnalyticsManager>.Instance;
        if (UnityEngine.GameObject.FindGameObjectWithTag("popupManager") == null) {
            UnityEngine.Object.Instantiate(_popupManagerPrefab);
        }
    }
}
