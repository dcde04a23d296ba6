/*
 * Scene-persistent singleton that routes game requests to the in-process ServerEmulator. Each
 * public request starts a coroutine that waits a short fixed delay, calls the matching
 * ServerEmulator method and raises the corresponding event, so callers subscribe first and receive
 * results later; with no subscriber the response is dropped. Rewarded video and coin purchases
 * share one path reported through PlayerDataResponse.
 */
using System.Collections;
using UnityEngine;

namespace SolleLor {

    class ServerManager : MonoBehaviour
    {
        public const string ERROR_NOT_ENOUGH_MONEY = "Error.NotEnoughMoney";
        public const string RISK_X2 = "risk_x2";
        public const string RISK_X4 = "risk_x4";

        public delegate void LoginHandler(LoginVO config);
        public delegate void SpinResultHandler(SpinVO spinData);
        public delegate void RiskResultHandler(RiskVO riskData);
        public delegate void PlayerDataResponseHandler(PlayerVO data);

        /// <summary>
        /// Set by the first Awake; later copies destroy themselves.
        /// </summary>
        private static ServerManager instance;
        private string _token = string.Empty;

        public event LoginHandler LoginComplete;
        public event PlayerDataResponseHandler PlayerDataResponse;
        public event SpinResultHandler SpinComplete;
        public event RiskResultHandler RiskComplete;

        public static ServerManager Instance {
            get { return instance; }
        }

        private void Awake()
        {
            // A duplicate returns before ServerEmulator.Initialize, so duplicates never reload the
            // emulator's static state.
            if (instance == null) {
                instance = this;
            } else if (instance != this) {

                Destroy(gameObject);
                return;
            }

            // The saved token is what Login later passes to the emulator.
            _token = PreferencesManager.Instance.GetUserToken();
            ServerEmulator.Initialize();

            // Keeps the manager and its pending coroutines alive across scene loads.
            DontDestroyOnLoad (gameObject);
        }

        public void Login(string uid) {

            // Start emulation process
            StartCoroutine(ResponseFakeLogin(uid, _token));
        }

        public void GetPlayerData()
        {
            StartCoroutine(ResponseFakePlayerData());
        }

        public void Spin(int lines, long bet) {
            // Start emulation process
            StartCoroutine(ResponseFakeSpin(lines, bet));
        }

        public void Risk(string riskMode)
        {
            StartCoroutine(ResponseFakeRisk(riskMode));
        }

        public void CompleteRewardedVideo(int val)
        {
            StartCoroutine(ResponseAddFunds(val));
        }

        public void PurchaseCoinsComplete(int amount)
        {
            StartCoroutine(ResponseAddFunds(amount));
        }

        // Use this coroutine for edit response from server and edit view for better getting config
        private IEnumerator ResponseFakeLogin(string uid, string token)
        {
            yield return new WaitForSeconds(0.3f);

            LoginVO data = ServerEmulator.Login(uid, token);
            // The token from the response replaces the stored one for later logins.
            _token = data.token;

            if (LoginComplete != null)
                LoginComplete(data);
        }

        private IEnumerator ResponseFakePlayerData()
        {
            yield return new WaitForSeconds(0.3f);

            PlayerVO result = ServerEmulator.GetPlayerData();
            if (PlayerDataResponse != null)
                PlayerDataResponse(result);
        }

        // Use this coroutine for edit response from server and edit result view for better spin results
        private IEnumerator ResponseFakeSpin(int lines, long bet)
        {
            yield return new WaitForSeconds(0.1f); // Delay here means switching from Bet button to Spin button

            SpinVO result = ServerEmulator.Spin(lines, bet);
            if (SpinComplete != null)
                SpinComplete(result);
        }

        private IEnumerator ResponseFakeRisk(string riskMode)
        {
            yield return new WaitForSeconds(0.1f);

            RiskVO result = ServerEmulator.Risk(riskMode);
            if (RiskComplete != null)
                RiskComplete(result);
        }

        /// <summary>
        /// Shared by CompleteRewardedVideo and PurchaseCoinsComplete; the updated balance arrives
        /// through PlayerDataResponse, as with GetPlayerData.
        /// </summary>
        private IEnumerator ResponseAddFunds(int val)
        {
            yield return new WaitForSeconds(0.3f);

            PlayerVO result = ServerEmulator.AddFunds(val);
            if (PlayerDataResponse != null)
                PlayerDataResponse(result);
        }
    }
}
