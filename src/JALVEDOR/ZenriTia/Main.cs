using System;
using System.Collections;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Cheat;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Singleton;
using UnityEngine;

namespace JALVEDOR.ZenriTia
{
    ///	<summary>
    ///	Class that loads anything needed to be loaded when the game starts.
    ///	Responsible for loading the prefab AssetPreloader.
    ///	</summary>
    public class Main : MonoBehaviour
    {
        private const string ASSET_PRELOADER_PATH = "Prefabs/AssetPreloader";
        private string userCountryCode;
        private bool isHacked;

        ///	<summary>
        ///	Event handler Called right after the instance MainComponent has been spawned.
        ///	</summary>
        private void Awake()
        {
            // Kept across scene loads so the coroutine started in Start keeps running after the
            // loading screen is added.
            DontDestroyOnLoad(gameObject);
            if (!isHacked)
            {
                LoadToNextScene();
            }
        }
        /// <summary>
        /// Determines if the application has been hacked.
        /// </summary>
        private bool IsApplicationHacked()
        {
            bool ret = false;
            if(Application.genuineCheckAvailable)
            {
                ret = !Application.genuine;
            }
            return ret;
        }

        ///	<summary>
        ///	Event handler Called for the first initialization.
        ///	</summary>
        private void Start()
        {
            //Preload textures
            if (SystemCapability.Memory == SystemCapability.Power.High)
            {
                // Preloading runs only on devices rated high for memory.
                GameObject preLoaderResources = (GameObject)(Resources.Load(ASSET_PRELOADER_PATH));
                GameObject preLoaderInstance = (GameObject)Instantiate(preLoaderResources);
                preLoaderInstance.transform.parent = SingletonHolder.PermanentGameObjectParent;
            }

            //After we've instantiated the AssetPreloader, we want to send off the cheat detected notification
            if (isHacked)
            {
                NotificationCenter.Instance.Notify<CheatResponder.CheatType>("JALVEDOR.Cheat.CHEAT_DETECTED", CheatResponder.CheatType.ApplicationHack); 
            }

            StartCoroutine(RecordDeviceData());
        }

        void LoadToNextScene()
        {
            // Additive loading keeps this scene's objects alongside the loading screen.
            Application.LoadLevelAdditive("GameLoadingScreen");
        }

        IEnumerator RecordDeviceData()
        {
            // DeviceSharedData is created only after the lookup finishes, whether or not it found
            // a country.
            yield return StartCoroutine(GetUserCountryCode());
            DeviceSharedData sharedDeviceData = new DeviceSharedData(this.userCountryCode);
            DataCenter.Instance.CreateData("JALVEDOR.SharedData.DeviceSharedData.Data", sharedDeviceData);
        }

        IEnumerator GetUserCountryCode()
        {
            // This fallback stays if the request fails, or if the reply is "XX" or contains
            // "undefined".
            userCountryCode = "Unable to determine country";
            string urlValue = "http://ipinfo.io/" + UnityEngine.Network.player.ipAddress + "/country";
            WWW deviceInfoAsyncObj = new WWW(urlValue);
            yield return deviceInfoAsyncObj;

            if (deviceInfoAsyncObj.error != null)
                yield break;

            //Strip carriage returns
            string deviceInfoAsStr = deviceInfoAsyncObj.text.TrimEnd(Environment.NewLine.ToCharArray());
            if (deviceInfoAsStr != "XX" && !deviceInfoAsStr.Contains("undefined"))
            {
                userCountryCode = deviceInfoAsStr;
            }
        }
    }
}
