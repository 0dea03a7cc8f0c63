/*
 * Builds a Facebook friend-invite screen: it fetches the player's invitation history from the game
 * server and the invitable friends from the Graph API, drops friends already invited by name, and
 * feeds the rest to a PerformedItemList as selectable FBInvitationItem views. Show resets the view
 * and subscribes to BestHTTPScript.getInvitationListAction; only after that history arrives does
 * Load check the user_friends permission and start the paged friend query. Each page received
 * updates the screen state through UIUpdaterByState and refreshes the list. Inviting sends an app
 * request for the selected friends, advances the invite counter toward fb_invite_condition and
 * posts the sent invitations to the server, whose reply removes those friends and pays any coin
 * reward.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Extensions.Facebook;
using Common.UI;
using Facebook.Unity;
using Server.Responses;
using UnityEngine;
using UnityEngine.UI;
public class FBInvitiation : MonoBehaviour, IIItemListHandler
{
    public enum UI_STATES
    {
        LOADING,
        CONNECTION_ERROR,
        NEED_FB_PERMISSION,
        NO_FB_FRIEND,
        NO_INVITABLE_FRIEND_TODAY,
        READY
    }

    [SerializeField] private UIUpdaterByState uiUpdater;
    [SerializeField] private Transform parentOfItemList;
    [SerializeField] private GameObject fbInvitationPrefab;
    [SerializeField] private PerformedItemList performedItemList;
    [SerializeField] private Button inviteBtn;
    [SerializeField] private Slider userCountSlider;
    [SerializeField] private InputField searchInputField;
    [SerializeField] private Text rewardInfoText;
    [SerializeField] private Text sliderRewardAmountText;
    public Transform fbItemContent;
    [SerializeField] private int loadFriendFromFacebookLimit = 1000;
    /// <summary>
    /// Caps how many friends one app request targets: 25 on the Windows Store player platforms, 50
    /// elsewhere.
    /// </summary>
    private readonly int maxSendInvitationOneTime = Application.platform != RuntimePlatform.WSAPlayerARM && Application.platform != RuntimePlatform.WSAPlayerX64 && Application.platform != RuntimePlatform.WSAPlayerX86 ? 50 : 25;

    private bool isInvitationHistoryLoaded;
    private bool isQueryContinue;
    private int totalPrize;
    private FacebookFriendsViewModel facebookFriends;
    private List<FacebookFriendsViewModel.Friend> invitableFriends = new List<FacebookFriendsViewModel.Friend>();
    private List<FacebookFriendsViewModel.Friend> showingFriendList = new List<FacebookFriendsViewModel.Friend>();
    private List<FacebookFriendsViewModel.Friend> invitationInProgressList = new List<FacebookFriendsViewModel.Friend>();
    private GetInvitationList invitationList;
    /// <summary>
    /// Caches one view per friend so GetItem reuses it across searches and Refresh calls; keys are
    /// friend objects, so entries match only friends from the same loaded data.
    /// </summary>
    private Dictionary<FacebookFriendsViewModel.Friend, FBInvitationItem> friendInvitationItems = new Dictionary<FacebookFriendsViewModel.Friend, FBInvitationItem>();

    /// <summary>
    /// Order matters: the list is cleared and given this as its handler before anything refreshes
    /// it, and the history callback is subscribed before Load, which returns at once until that
    /// history has arrived.
    /// </summary>
    public void Show()
    {
        userCountSlider.maxValue = User.fb_invite_condition;
        foreach(Transform child in fbItemContent){
            Destroy(child.gameObject);
        }
        performedItemList.Clear();
        performedItemList.Handler = this;
        BestHTTPScript.getInvitationListAction += GetInvitationListFunction;
        isInvitationHistoryLoaded = false;
        ClearView();
        uiUpdater.State = (int)UI_STATES.LOADING;
        showingFriendList = new List<FacebookFriendsViewModel.Friend>();
        Load();
    }
    /// <summary>
    /// Disables the list so its scroll listener stops, and drops the friend lists; Show and
    /// OnInviteBtnClicked create new ones.
    /// </summary>
    public void BeforeHide()
    {
        friendInvitationItems.Clear();
        ClearView();
        performedItemList.Clear();
        performedItemList.enabled = false;
        showingFriendList = null;
        invitationInProgressList = null;
    }

    private void ClearView()
    {
        searchInputField.text = string.Empty;
        OnSelectedFriendChange(false);
    }
    /// <summary>
    /// Runs again after each data source arrives. With friends still missing it checks permission
    /// and starts the query; with friends loaded it only fetches the next page, if any.
    /// OnLoadCompleteSuccessful runs here only when both friends and history are present.
    /// </summary>
    public void Load()
    {
        bool isAllDataSuccessfullyLoaded = true;

        if (!isInvitationHistoryLoaded)
        {
            return;
        }

        if (facebookFriends == null)
        {

            isAllDataSuccessfullyLoaded = false;
            uiUpdater.State = (int) UI_STATES.LOADING;
            CheckPermission();
        }
        else
        {
            if (facebookFriends.IsNextPageAvaiable)
                RunInviteFriendQuery(facebookFriends.Next);
        }

        if (invitationList == null)
            isAllDataSuccessfullyLoaded = false;

        if (isAllDataSuccessfullyLoaded)
        {
            OnLoadCompleteSuccessful();
        }
    }
    /// <summary>
    /// Rebuilds invitableFriends from scratch on each call, matching history entries against
    /// display names rather than ids. An empty friend list shows NO_FB_FRIEND before the invitable
    /// count is checked.
    /// </summary>
    private void OnLoadCompleteSuccessful()
    {

        if (facebookFriends == null || invitationList == null)
        {
            return;
        }

        List<string> invitedFriendNames = new List<string>();
        foreach (string friendName in invitationList.invited_users)
        {
            invitedFriendNames.Add(friendName);
        }

        invitableFriends.Clear();
        foreach (FacebookFriendsViewModel.Friend friend in facebookFriends.Friends)
        {
            if (!invitedFriendNames.Contains(friend.Name))
            {
                invitableFriends.Add(friend);
            }
        }
        if (facebookFriends.Friends.Count == 0)
        {
            uiUpdater.State = (int)UI_STATES.NO_FB_FRIEND;
        }
        else if (invitableFriends.Count == 0)
        {
            uiUpdater.State = (int)UI_STATES.NO_INVITABLE_FRIEND_TODAY;
        }
        else
        {
            uiUpdater.State = (int)UI_STATES.READY;
            // Passing null selects the whole invitable list and refreshes the paged view.
            OnSearchTextChanged(null);
        }
    }
    public void GetFBPermissionBtnClicked(){
        AudioManager.instance.PlaySound(0);
        // Only a granted scope restarts loading; a refusal or error leaves the current state
        // showing.
        FBExtension.GetNewPermission("user_friends",(result) =>
        {
            if (result == FBExtension.SCOPE_RESULTS.TRUE)
            {
                uiUpdater.State = (int)UI_STATES.LOADING;
                RunInviteFriendQuery();
            }
        });
    }

    private void CheckPermission()
    {
        // Maps the three scope results to starting the query, CONNECTION_ERROR or
        // NEED_FB_PERMISSION.
        FBExtension.IsFacebookScopeExist("user_friends", (result) =>
        {
            switch (result)
            {
                case FBExtension.SCOPE_RESULTS.TRUE:
                    RunInviteFriendQuery();
                    break;
                case FBExtension.SCOPE_RESULTS.ERROR:
                    uiUpdater.State = (int)UI_STATES.CONNECTION_ERROR;
                    break;
                case FBExtension.SCOPE_RESULTS.FALSE:
                    uiUpdater.State = (int)UI_STATES.NEED_FB_PERMISSION;
                    break;
            }
        });
    }

    /// <summary>
    /// isQueryContinue lets one Graph request run at a time; a call made while one is in flight is
    /// dropped, not queued. next is the paging cursor, sent as the after parameter.
    /// </summary>
    private void RunInviteFriendQuery(string next = null){
        if (isQueryContinue)
            return;
        isQueryContinue = true;
        string query = "me/invitable_friends";
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["limit"] = loadFriendFromFacebookLimit.ToString() ;
        parameters["fields"] = "picture.width(75).height(75),first_name,name";
        if (!string.IsNullOrEmpty(next))
            parameters["after"] = next;

        FB.API(query, HttpMethod.GET, result =>
        {
            isQueryContinue = false;
            if (string.IsNullOrEmpty(result.Error))
            {
                FacebookFriendsViewModel friends = new FacebookFriendsViewModel(result.RawResult);
                // Later pages are merged into the first model, so Friends grows with each page.
                if (facebookFriends == null)
                    facebookFriends = friends;
                else
                    facebookFriends.PushFriendList(friends);

                // Paging continues only while this component is active, each reply starting the
                // request for the following page.
                if (gameObject != null && isActiveAndEnabled)
                {
                    OnLoadCompleteSuccessful();
                    if (facebookFriends.IsNextPageAvaiable)
                        RunInviteFriendQuery(facebookFriends.Next);
                }
            }
            else
            {
                // An error after some pages leaves what was loaded on screen; only a failure
                // before any page arrived shows CONNECTION_ERROR.
                if (facebookFriends == null)
                {
                    uiUpdater.State = (int)UI_STATES.CONNECTION_ERROR;
                }
            }
        }, parameters);
    }

    /// <summary>
    /// A null response shows CONNECTION_ERROR; otherwise the list is rebuilt from the data already
    /// held.
    /// </summary>
    private void OnLastFBInvitationsLoad(object sender, LastFBInvitationResponseView arg)
    {
        if (arg == null)
        {
            uiUpdater.State = (int)UI_STATES.CONNECTION_ERROR;
            return;
        }
        OnLoadCompleteSuccessful();
    }
    public void OnInviteBtnClicked()
    {
        AudioManager.instance.PlaySound(0);
        // Collects selected views in dictionary order and stops at maxSendInvitationOneTime, so
        // selections past the cap are not sent.
        invitationInProgressList = new List<FacebookFriendsViewModel.Friend>();
        foreach (KeyValuePair<FacebookFriendsViewModel.Friend, FBInvitationItem> kv in friendInvitationItems)
        {
            FBInvitationItem item = kv.Value;
            if (item != null)
            {
                if (item.IsSelected)
                    invitationInProgressList.Add(item.Friend);
                if (invitationInProgressList.Count >= maxSendInvitationOneTime)
                    break;
            }
        }
        FB.AppRequest(Localization.GetText("FB_INVITE_MESSAGE"), invitationInProgressList.Select(x => x.Id), null, null, null, string.Empty, string.Empty,
            (result) =>
            {
                bool isInvitationSuccessFul = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
                if (isInvitationSuccessFul)
                {
                    // Example: with fb_invite_condition 10, a stored count of 7 and 8 friends
                    // sent, the total is 15, giving one completed round, a stored remainder of 5
                    // and a prize of one fb_invite_reward, held in totalPrize until the server
                    // confirms.
                    int invite_condition = User.fb_invite_condition;
                    // The reward count uses the capped list actually sent.
                    int selectedCount = invitationInProgressList.Count;
                    AnalyticExtension.LogFB_Invites(selectedCount);
                    selectedCount += User.fb_invite_count;

                    if (selectedCount >= invite_condition)
                    {
                        int totalCompleteCount = selectedCount / invite_condition;
                        int remainingCount = selectedCount - totalCompleteCount * invite_condition;
                        User.FBInviteCountUpdate(remainingCount);
                        userCountSlider.value = remainingCount;
                        totalPrize = totalCompleteCount * User.fb_invite_reward;

                    }
                    else
                    {
                        User.FBInviteCountUpdate(selectedCount);
                        userCountSlider.value = selectedCount;
                    }
                    var names = invitationInProgressList.Select(x => x.Name).ToList();
                    if (result.To != null)
                    {
                        List<string> to = new List<string>();
                        to = result.To.ToList();
                        FBInviteFriends invitations = new FBInviteFriends();
                        // Pairs each recipient id in result.To with a sent friend's name by
                        // position, so To is read as being in the same order as the sent list.
                        for (int i = 0; i < to.Count; i++)
                        {
                            invitations.fb_invited_friends.Add(new FBInviteFriendsItem(to[i], names[i]));
                        }
                        //Cache
                        string serializedData = JsonUtility.ToJson(invitations);
                        PlayerPrefs.SetString("fb_invite", serializedData);

                        BestHTTPScript.getInvitationListAction += OnFBInvitationComplete;
                        // The reply arrives through getInvitationListAction and is handled by
                        // OnFBInvitationComplete, which unsubscribes itself.
                        BestHTTPScript.PostRequestFacebookInvite(serializedData);
                    }
                }
                else
                {
                    OnInvitationFailed();
                }
            });
    }
    private void OnInvitationFailed()
    {
        Debug.Log("Invitation failed");
    }
    /// <summary>
    /// Takes the server's updated history, removes each newly invited friend from invitableFriends
    /// by first name match and its view through PerformedItemList.Remove, then pays any prize held
    /// from OnInviteBtnClicked and resets search and selection.
    /// </summary>
    private void OnFBInvitationComplete(GetInvitationList inv)
    {
        BestHTTPScript.getInvitationListAction -= OnFBInvitationComplete;
        if (inv == null)
        {
            OnInvitationFailed();
            return;
        }

        invitationList = inv;
        foreach (string name in invitationList.invited_users)
        {
            FacebookFriendsViewModel.Friend friend = null;
            friend = invitableFriends.Where(x => x.Name == name).FirstOrDefault();
            if (friend != null)
            {
                if (invitableFriends.Contains(friend))
                    invitableFriends.Remove(friend);
                if (friendInvitationItems.ContainsKey(friend) && friendInvitationItems[friend] != null && friendInvitationItems[friend].gameObject != null)
                {
                    performedItemList.Remove(friendInvitationItems[friend].gameObject);
                    friendInvitationItems.Remove(friend);
                }
            }
        }
        if (totalPrize > 0)
        {
            GiveReward(totalPrize);
            totalPrize = 0;
        }
        searchInputField.text = string.Empty;
        OnSearchTextChanged(null);
        OnSelectedFriendChange(false);
    }
    /// <summary>
    /// Handles the first history reply: it unsubscribes so later replies on the same event, such as
    /// the one after an invite, are not taken as the initial load, and enables the list even when
    /// the reply is null.
    /// </summary>
    private void GetInvitationListFunction(GetInvitationList inv)
    {
        invitationList = inv;
        isInvitationHistoryLoaded = true;
        performedItemList.enabled = true;
        BestHTTPScript.getInvitationListAction -= GetInvitationListFunction;
        if (inv == null)
        {
            uiUpdater.State = (int)UI_STATES.CONNECTION_ERROR;
            return;
        }
        Load();
    }
    /// <summary>
    /// The toggle value is ignored and the selected views are recounted. Example: 7 stored invites
    /// and 2 selected friends put the slider at 9.
    /// </summary>
    private void OnSelectedFriendChange(bool status)
    {
        int selectItemCount = friendInvitationItems.Values.Where(x => x != null && x.IsSelected).Count();
        inviteBtn.interactable = selectItemCount > 0;
        userCountSlider.value = User.fb_invite_count + selectItemCount;
    }

    /// <summary>
    /// Filters by a case-insensitive substring of FirstName. With empty text showingFriendList is
    /// the same list object as invitableFriends, so later removals from it show through. Views
    /// outside the result are hidden, and Refresh restarts paging from the top.
    /// </summary>
    public void OnSearchTextChanged(string text)
    {
        if (string.IsNullOrEmpty(text))
            showingFriendList = invitableFriends;
        else
            showingFriendList = invitableFriends.Where(x => x.FirstName.IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        foreach (KeyValuePair<FacebookFriendsViewModel.Friend, FBInvitationItem> kv in friendInvitationItems)
        {
            bool isShowingItem = showingFriendList.Contains(kv.Key);
            if (kv.Value != null)
                kv.Value.gameObject.SetActive(isShowingItem);
        }
        performedItemList.Refresh();
    }
    void GiveReward(int amount)
    {
        GameManager.instance.ShowCoinAnimation(amount, User.TransactionType.FB_INVITE);
    }

    /// <summary>
    /// Called by PerformedItemList with indexes below ItemCount; a new view gets its toggle
    /// listener once, when it is created.
    /// </summary>
    public GameObject GetItem(int index)
    {
        var friend = showingFriendList[index];
        if (friendInvitationItems.ContainsKey(friend))
        {
            return friendInvitationItems[friend].gameObject;
        }
        
        var item = Instantiate(fbInvitationPrefab);
        FBInvitationItem itemView = item.GetComponent<FBInvitationItem>();
        item.GetComponent<Toggle>().onValueChanged.AddListener(OnSelectedFriendChange);
        itemView.Friend = friend;
        friendInvitationItems.Add(friend,itemView);
        return item;
    }

    public int ItemCount
    {
        get { return showingFriendList.Count; }
    }

    /// <summary>
    /// Left empty, so reaching the end of the friend list loads nothing more.
    /// </summary>
    public void LoadItem()
    {
      
    }
}
