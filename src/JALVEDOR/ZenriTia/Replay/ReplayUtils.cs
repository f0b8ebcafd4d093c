/*
 * Moves replays to and from a replay server as LZF-compressed files named replay_<id>.gz, with URL
 * templates taken from ReplaySettingsData and network work run in Unity coroutines. A download is
 * decompressed and deserialized, and one DownloadResult goes to the caller's callback. An upload
 * is serialized and compressed through an AsynchronousDelegate, then posted, and the server's
 * reply is checked.
 */
using System;
using System.Collections;
using System.IO;

using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;

using JALVEDOR.DC;
using JALVEDOR.Util;

using UnityEngine;

using Object = UnityEngine.Object;


namespace JALVEDOR.ZenriTia.Replay
{
	public static class ReplayUtils
	{
		public enum DownloadResult
		{
			Ok,
			ReplayNotFound,
			WrongClientVersion,
			Corrupted
		}

		private const string CORRECT_UPLOAD_RETURN_MESSAGE = "startupload success";
		public const string REPLAY_NOT_FOUND = "error";

        /// <summary>
        /// Counts downloads in flight. DownloadReplay increments it, and the coroutine decrements
        /// it just before the callback, so IsDownloading is already false inside that callback when
        /// no other download runs.
        /// </summary>
        private static int downloadCount = 0;

		public static bool IsDownloading
		{
			get { return downloadCount > 0; }
		}

		/// <summary>
		/// Report 42 becomes replay_42.gz. The download URL template gets the file name as {0} and
		/// the game id as {1}, and sending a form makes the request a POST.
		/// </summary>
		public static WWW GenerateDownloadWWW(uint pReportId)
		{
			DataContainer<ReplaySettingsData> dc = DataCenter.Instance.GetData<ReplaySettingsData>(ReplaySettingsData.DEBUG_REPLAY);
			ReplaySettingsData replaySettings = dc.Data;

			WWWForm form = new WWWForm();
			string replayFileName = "replay_" + pReportId + ".gz";
			form.AddField("video", replayFileName);

			string serverUrl = string.Format(replaySettings.ReplayDownloadServerUrl, replayFileName, SopGameProperty.GameId);

			WWW download = new WWW(serverUrl, form);
			return download;
		}

		/// <summary>
		/// Uses the same file name and URL scheme as downloads, but the upload template. The form
		/// carries the file name as a text field and the bytes as a file, both under the field name
		/// video.
		/// </summary>
		public static WWW GenerateUploadWWW(uint pReportId, byte[] pDataBuffer)
		{
			DataContainer<ReplaySettingsData> dc = DataCenter.Instance.GetData<ReplaySettingsData>(ReplaySettingsData.DEBUG_REPLAY);
			ReplaySettingsData replaySettings = dc.Data;

			WWWForm form = new WWWForm();
			string replayFileName = "replay_" + pReportId + ".gz";
			form.AddField("video", replayFileName);
			form.AddBinaryData("video", pDataBuffer, replayFileName, "application/octet-stream");

			string serverUrl = string.Format(replaySettings.ReplayUploadServerUrl, replayFileName, SopGameProperty.GameId);

			WWW upload = new WWW(serverUrl, form);
			return upload;
		}

		public static void DownloadReplay(uint pReportId, Action<ReplayData, DownloadResult> pCallback)
		{
            downloadCount++;
			MonoBehaviourUtility.Instance.StartCoroutine(DownloadAndUncompressReplayData(pReportId, pCallback));
		}

        private static IEnumerator DownloadAndUncompressReplayData(uint pReportId, Action<ReplayData, DownloadResult> pCallback) {
            WWW download = GenerateDownloadWWW(pReportId);
            yield return download;

            // A transport error or a body equal to REPLAY_NOT_FOUND both count as not found, which
            // reports ReplayNotFound with a null result.
            bool isReplayFound = string.IsNullOrEmpty(download.error) && download.text != ReplayUtils.REPLAY_NOT_FOUND;

            ReplayData result = null;
            DownloadResult downloadResult = DownloadResult.Ok;
            if (isReplayFound) {
                byte[] downloadedBytes = download.bytes;

                // Empty downloaded bytes skip the loop and leave the count at zero, which is
                // reported as Corrupted.
                int bytesUncompressed = 0;
                int bufferIncreaseFactor = 2;
                byte[] outputBytes = null;
                // A zero result is retried with a larger buffer, yielding a frame between
                // attempts: 1000 downloaded bytes try 2000, then 3000, and so on, up to the
                // largest LZF expansion (a three-byte back reference yields at most 264 bytes).
                // A negative or zero result is reported as Corrupted.
                while (bytesUncompressed == 0 && downloadedBytes.Length > 0 && bufferIncreaseFactor <= 264 / 3 + 1) {
                    outputBytes = new byte[downloadedBytes.Length * bufferIncreaseFactor];
                    bytesUncompressed = CLZF2.lzf_decompress(downloadedBytes, ref outputBytes);

                    bufferIncreaseFactor++;
                    yield return null;
                }


                if (bytesUncompressed > 0) {
                    // Only the first bytesUncompressed bytes are deserialized. WrongVersion maps
                    // to WrongClientVersion and Error to Corrupted; any other result stays Ok.
                    MemoryStream stream = new MemoryStream(outputBytes, 0, bytesUncompressed);
                    ReplayData.SerializationResult serializationResult = ReplayData.Deserialize(stream, out result);

                    if (serializationResult == ReplayData.SerializationResult.WrongVersion) {
                        downloadResult = DownloadResult.WrongClientVersion;
                    } else if (serializationResult == ReplayData.SerializationResult.Error) {
                        downloadResult = DownloadResult.Corrupted;
                    }
                } else {
                    downloadResult = DownloadResult.Corrupted;
                }
            } else {
                downloadResult = DownloadResult.ReplayNotFound;
            }

            downloadCount--;
            pCallback.Invoke(result, downloadResult);
        }
        
        public static void UploadReplay(uint pReportId, ReplayData pData) {
            byte[] finalBuffer = null;
            int originalSize = 0;
            // Serializes pData to memory and compresses it. The buffer starts at the input's size
            // and grows by one more input length each time the compressor returns zero. The
            // compressed bytes are then copied into a buffer of exactly that length.
            Action operation = () => {
                MemoryStream memoryStream = new MemoryStream();
                pData.Serialize(memoryStream);

                byte[] serializedBuffer = memoryStream.ToArray();
                originalSize = serializedBuffer.Length;
                int bufferIncreaseFactor = 1;
                byte[] intermediateBuffer = null;
                int bytesCompressed = 0;
        
                while (bytesCompressed == 0) {
                    intermediateBuffer = new byte[serializedBuffer.Length * bufferIncreaseFactor];
                    bytesCompressed = CLZF2.lzf_compress(serializedBuffer, ref intermediateBuffer);
        
                    bufferIncreaseFactor++;
                }
        
                finalBuffer = new byte[bytesCompressed];
                Buffer.BlockCopy(intermediateBuffer, 0, finalBuffer, 0, bytesCompressed);
            };

            // Runs once the operation has finished; finalBuffer, assigned inside the operation, is
            // what the upload coroutine sends.
            Action<JALVEDOR.Util.AsynchronousDelegate> uploadCallback = (pAsyncDelegate) => {
                // A failed compression has no buffer to upload; it shows the upload failure text.
                if (pAsyncDelegate.Error != null) {
                    OverScreenText.Push(UI.TextHelper.GetText(34195), OverScreenText.Intention.Error);
                    return;
                }
                MonoBehaviourUtility.Instance.StartCoroutine(UploadReplayData(finalBuffer, pReportId));
            };

            JALVEDOR.Util.AsynchronousDelegate asyncDelegate = new JALVEDOR.Util.AsynchronousDelegate(operation, uploadCallback, null);
            asyncDelegate.Start();
        }
        
        private static IEnumerator UploadReplayData(byte[] pBuffer, uint pReportId) {
            WWW upload = GenerateUploadWWW(pReportId, pBuffer);
            yield return upload;

            // Success needs no error and a trimmed reply equal to the game id, a colon and
            // startupload success. Anything else shows the same failure text as a failed
            // compression.
            if (string.IsNullOrEmpty(upload.error) && upload.text.Trim().Equals(SopGameProperty.GameId + ":" + CORRECT_UPLOAD_RETURN_MESSAGE))
            {

            } else {
                string failureText = UI.TextHelper.GetText(34195);
                OverScreenText.Push(failureText, OverScreenText.Intention.Error);
            }
        }
	}
}
