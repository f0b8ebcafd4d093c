/*
 * Bobs a notification graphic up and down while it is shown and reacts to clicks on it. Awake
 * hooks the widget click and hides the notification. ShowNotification toggles both the graphic and
 * this component, so Update animates only while the notification is visible. A click raises
 * NotificationWidgetClicked, hides the graphic and shows the click effect for two seconds.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class FactoryReadyToCollectNotificationGraphics:MonoBehaviour
    {
        public GameObject notificationGraphics;
		public ParticleSystem ClickEffect;
        public UIDelegateEvents delegateEvents;
		public float RotationSpeed = 360.0f;
		public float WaveSpeed = 1.0f;
		public float WaveLength = 1.0f;

        private Transform notificationTransform;
        public event Action NotificationWidgetClicked; 
        private Vector3 notificationInitialPosition =Vector3.zero;

        private Transform NotificationTransform
        {
            get
            {
                if (notificationTransform == null)
                {
                    notificationTransform = notificationGraphics.transform;
                }
                return notificationTransform;
            }
        }
        void Awake()
        {
            delegateEvents.OnClickEvent += OnWidgetClicked;
            ShowNotification(false);
        }

        void OnWidgetClicked()
        {
            if (NotificationWidgetClicked!=null)
            {
                NotificationWidgetClicked();
            }
            notificationGraphics.SetActive(false);
            StartCoroutine(ShowClickEffect());
        }

        void Update()
        {
			// World x and z are added to the phase, so notifications at different spots bob out of
			// step. The amplitude is WaveLength.
			float yPos = Mathf.Sin((Time.time + NotificationTransform.position.x + NotificationTransform.position.z) * WaveSpeed) * WaveLength;
			// The initial position is zero, so local x and z stay at zero and only y moves.
			Vector3 coords = notificationInitialPosition;
			coords.y = yPos;
			NotificationTransform.localPosition = coords;
        }
        public void ShowNotification(bool pShowIt)
        {
			notificationGraphics.SetActive(pShowIt);
            // Disabling the component stops Update while the notification is hidden.
            enabled=pShowIt;
        }

		
        public IEnumerator ShowClickEffect()
        {
            if (ClickEffect!=null)
            {
                ClickEffect.gameObject.SetActive(true);
                yield return new WaitForSeconds(2.0f);
                ClickEffect.gameObject.SetActive(false);
            }
        }
    }
}
