/*
 * Plays a skull explosion effect frame by frame once enough flames have been obtained. SetData
 * stores the flame count and jiggle callback and hides every sprite. Play shows the bare skull and
 * starts the timer only when flamesObtained reaches FlamesNeeded. Update waits ExplosionDelay,
 * then maps elapsed time to 0.05-second frames. UpdateFrame steps through every frame up to that
 * one, switching the explosion, smoke and flaming-skull sprites and calling the jiggle callback at
 * a fixed frame. After the last of 24 frames, the skull starts bobbing.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC.Context;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI
{
	public class SkullFX : MonoBehaviour
	{
		public int FlamesNeeded;
		public float ExplosionDelay;

		private const int FRAME_COUNT = 24;
		private const float FRAME_TIME = 0.05f;

		private const int EXPLODE_START = 2;
		private const int SMOKE_START = 7;

		private const int EXPLODE2_FRAME = 4;

		private const int FLAMESKULL_FRAME = 8;

		private const int JIGGLE_FRAME = 8;

		/// <summary>
		/// Set by SetData and compared with FlamesNeeded in Play.
		/// </summary>
		int flamesObtained;

		float playTime;

		public UISprite Skull;
		public UISprite FlamingSkull;
		public UISprite Explosion;
		public UISprite Explosion2;
		public UISprite Smoke;
		public TweenPosition BobTween;

		System.Action jiggleWall;

		string[] explosionSpriteNames = {
			"explosion0000",
			"explosion0001",
			"explosion0001",
			"explosion0002",
			"explosion0003",
			"explosion0004",
			"explosion0005",
			"explosion0006",
			"explosion0007",
			"explosion0008",
			"explosion0009"
		};

		string[] smokeSpriteNames = {
			"smoke0000",   
			"smoke0001",   
			"smoke0002",   
			"smoke0003",   
			"smoke0004" ,   
			"smoke0005" ,   
			"smoke0006" ,   
			"smoke0007",   
			"smoke0008" ,   
			"smoke0009" ,   
			"smoke0010" ,   
			"smoke0011",   
			"smoke0009",   
			"smoke0012" ,   
			"smoke0013" 
		};

		int currentFrame;

		bool isPlaying;

		public void SetData (
			int pFlames,
			System.Action pJiggleCallback )
		{
			flamesObtained = pFlames;

			NGUITools.SetActive ( Skull.gameObject, false );
			NGUITools.SetActive ( FlamingSkull.gameObject, false );
			NGUITools.SetActive ( Explosion.gameObject, false );
			NGUITools.SetActive ( Explosion2.gameObject, false );
			NGUITools.SetActive ( Smoke.gameObject, false );
			BobTween.enabled = false;

			currentFrame = 0;

			jiggleWall = pJiggleCallback;
		}

		public void Play()
		{
			NGUITools.SetActive ( Skull.gameObject, true );
			NGUITools.SetActive ( FlamingSkull.gameObject, false );
			NGUITools.SetActive ( Explosion.gameObject, false );
			NGUITools.SetActive ( Explosion2.gameObject, false );
			NGUITools.SetActive ( Smoke.gameObject, false );
			BobTween.ResetToBeginning ();
			BobTween.enabled = false;

			//This will check if we have at least as many flames as we need.
			if ( flamesObtained >= FlamesNeeded )
			{
				// With fewer flames, the skull stays shown and nothing animates.
				isPlaying = true;
				playTime = 0;
				currentFrame = 0;
			}

		}

		void Update()
		{
			if ( isPlaying )
			{
				playTime += RealTime.deltaTime;
				//See if we have waited long enough
				if ( playTime >= ExplosionDelay )
				{
					//See if we have to stop
					if ( playTime >= ( ( FRAME_TIME * FRAME_COUNT ) + ExplosionDelay ) 
						&& currentFrame >= FRAME_COUNT - 1)
					{
						// Reached once 1.2 seconds (24 frames of 0.05) have passed after the delay
						// and frame 23 has been shown; the bob tween then starts.
						isPlaying = false;
						BobTween.enabled = true;
					}
					else
					{
						//ok lets update
						float animTime = playTime - ExplosionDelay;

						// Target frame from elapsed time: 0.37 seconds after the delay gives frame
						// 7, and the cap below keeps it at 23 or less.
						int prevFrame = 
							( int ) (animTime / FRAME_TIME);

						prevFrame = 
							Mathf.Min ( prevFrame, FRAME_COUNT - 1 );

						if ( currentFrame != prevFrame )
						{
							UpdateFrame ( prevFrame );
						}
					}
				}
			}
		}

		/// <summary>
		/// Advances currentFrame by one per call and recurses until it reaches pFrame. A long frame
		/// that jumps from 1 to 5 still runs frames 2, 3, 4 and 5, so no single-frame event is
		/// skipped.
		/// </summary>
		void UpdateFrame( int pFrame )
		{
			//Explosion1
			currentFrame++;
			// The explosion shows its first name on frame 2, names 1 to 10 on frames 3 to 12, and
			// is hidden from frame 13.
			if ( currentFrame >= EXPLODE_START )
			{
				if ( currentFrame == EXPLODE_START )
				{
					NGUITools.SetActive ( Explosion.gameObject, true );
					Explosion.spriteName = explosionSpriteNames [ 0 ];
				}
				else if ( currentFrame - EXPLODE_START < explosionSpriteNames.Length )
				{
					Explosion.spriteName = explosionSpriteNames [ currentFrame - EXPLODE_START ];
				}
				else if ( Explosion.gameObject.activeSelf )
				{
					NGUITools.SetActive ( Explosion.gameObject, false );
				}
			}

			//Explosion2
			if ( currentFrame == EXPLODE2_FRAME )
			{
				// Explosion2 is visible on frame 4 only, and any later frame hides it.
				NGUITools.SetActive ( Explosion2.gameObject, true );
			}
			else if ( Explosion2.gameObject.activeSelf )
			{
				NGUITools.SetActive ( Explosion2.gameObject, false );
			}

			//Smoke
			if ( currentFrame >= SMOKE_START )
			{
				// Smoke starts on frame 7, with its index bounded by the explosion list's length
				// of 11. It therefore shows smoke names 0 to 10 on frames 7 to 17 and is hidden
				// from frame 18.
				if ( currentFrame == SMOKE_START )
				{
					NGUITools.SetActive ( Smoke.gameObject, true );
					Smoke.spriteName = smokeSpriteNames [ 0 ];
				}
				else if ( currentFrame - SMOKE_START < explosionSpriteNames.Length )
				{
					Smoke.spriteName = smokeSpriteNames [ currentFrame - SMOKE_START ];
				}
				else if ( Smoke.gameObject.activeSelf )
				{
					NGUITools.SetActive ( Smoke.gameObject, false );
				}
			}

			//FlamingSkull
			if ( currentFrame == FLAMESKULL_FRAME )
			{
				NGUITools.SetActive ( FlamingSkull.gameObject, true );

			}

			// Frame 8 both shows the flaming skull and calls the jiggle callback.
			if ( currentFrame == JIGGLE_FRAME)
			{
				//Make the wall jiggle
				if ( jiggleWall != null )
				{
					jiggleWall ();
				}
			}

			if ( currentFrame < pFrame )
			{
				UpdateFrame( pFrame );
			}

		}
	}
}
