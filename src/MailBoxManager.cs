/*
 * Keeps a local list of mailbox items holding claimable goods and keeps it in step with the server
 * through static handlers. A reload, started by a notification or by a role-info message for the
 * logged-in user, clears the list and the skipped count and requests the mail list. Each
 * MSG_RESP_GOODSEMAILINFO page turns supported mail types into MailBoxItemData entries and counts
 * the rest as skipped. Observers are notified once the added plus skipped items reach the server's
 * reported total. Claiming sends the mail's AutoId, and a successful response removes that item
 * locally and lowers the total.
 */
using System;
using System.Text;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

public class MailBoxManager
{
	/// <summary>
	/// Assigned in Create; every handler uses it, so none may run before Create.
	/// </summary>
	private static DataContainer<MailBoxData> mailBoxDataContainer;

    // Stores the number of emails on the server
    private static int emailCount;

    // Stores the number of server emails skipped because they cannot be shown
    private static int skippedEmailCount;

	///	<summary>
	///	Initializes the MailBoxManager.
	///	</summary>
	public static void Create()
	{
		mailBoxDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.MailBoxData", new MailBoxData());
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.MailBoxManager.MAILBOX_RELOAD_LIST_OF_MAILS", ReloadListOfEmailsNotificationHandler);
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MailBoxManager.MAILBOX_CLAIM_MESSAGE_ASSET", ClaimMessageAsset);
		JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.RegisterOnGameServer<MSG_RESP_GOODSEMAILINFO>(OnMessageReceived_MSG_RESP_GOODSEMAILINFO);
		JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.RegisterOnGameServer<MSG_RESP_CLAIMEMAILGOODS>(OnMessageReceived_MSG_RESP_CLAIMEMAILGOODS);
		JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.StateGame);
		emailCount = 0;
		skippedEmailCount = 0;
	}

	static void OnMessageReceived_MSG_DBSERVER_ROLEINFO(JALVEDOR.Network.IMessage pMessage)
	{
		MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
		if (msg.UserId == AuthManager.Instance.UserID)
		{
			ReloadListOfEmailsNotificationHandler();
		}
	}

	static void OnMessageReceived_MSG_RESP_GOODSEMAILINFO(JALVEDOR.Network.IMessage pMessage)
	{
		MSG_RESP_GOODSEMAILINFO msg = NetMsg.Cast<MSG_RESP_GOODSEMAILINFO>(pMessage);
        // The total comes from the latest page and replaces the old value rather than adding to
        // it, while the loop appends, so several pages fill one list.
        emailCount = msg.EmailCount;
        for (int i = 0; i < msg.DataLen; i++)
		{
			MSG_RESP_GOODSEMAILINFO_TEMP emailInfo = msg.Data[i];
			// Boss, start-pack and specific-boss mails take their amount from Money, resource
			// mails choose a currency in GetResourceType, and any other type stays Invalid.
			ZenriTiaMsgConstants.GoodsEmailType type = (ZenriTiaMsgConstants.GoodsEmailType)emailInfo.Type;
			MailBoxData.MessageAssetType messageAssetType = MailBoxData.MessageAssetType.Invalid;
			int resourceAmount = 0;
			if (type == ZenriTiaMsgConstants.GoodsEmailType.OperationsBoss)
			{
				resourceAmount = emailInfo.Money;
				messageAssetType = MailBoxData.MessageAssetType.Boss;
			}
			else if (type == ZenriTiaMsgConstants.GoodsEmailType.OperationsResource)
			{
                // See which type of resource are we retrieving.
				messageAssetType = GetResourceType(ref emailInfo, out resourceAmount);
			}
            else if (type == ZenriTiaMsgConstants.GoodsEmailType.StartPack)
            {
                resourceAmount = emailInfo.Money;
                messageAssetType = MailBoxData.MessageAssetType.StartPack;
            }
            else if (type == ZenriTiaMsgConstants.GoodsEmailType.SpecificBoss)
            {
                resourceAmount = emailInfo.Money;
                messageAssetType = MailBoxData.MessageAssetType.SpecificBoss;
            }
			
			// Invalid items are not stored but are counted in skippedEmailCount, so the completion
			// check below can still reach the server total.
			if (messageAssetType != MailBoxData.MessageAssetType.Invalid)
			{
				DateTime dateTimeValue = JALVEDOR.Helpers.FromUnixTime(emailInfo.DateTime);
				string message = GetMailMessageString(ref emailInfo);
				MailBoxData.MailBoxItemData mailboxItem = new MailBoxData.MailBoxItemData(emailInfo.AutoId, messageAssetType, resourceAmount, message, dateTimeValue);
				mailBoxDataContainer.Data.AddMailBoxItem(ref mailboxItem);
			}
			else
			{
				skippedEmailCount++;
			}
		}
        // Only notify if we've receive all email
        if (emailCount <= mailBoxDataContainer.Data.GetList().Count + skippedEmailCount)
        {
            // If the server reports 10 mails, 8 usable plus 2 skipped gives 10 >= 10 and fires
            // NotifyChange, while an earlier page with 5 + 1 does not.
            mailBoxDataContainer.NotifyChange();
        }
	}
	
	static string GetMailMessageString(ref MSG_RESP_GOODSEMAILINFO_TEMP pGoodsEmailInfo)
	{
		byte[] stringBytes = pGoodsEmailInfo.Content;
		int stringLength = 0;
		// Content is a fixed byte buffer. The text ends at the first zero byte, or at the buffer
		// end when there is none, and is decoded as ASCII, so bytes above 127 are not kept as they
		// are.
		while (stringLength < stringBytes.Length && stringBytes[stringLength] != 0)
		{
			++stringLength;
		}
		string rawString = Encoding.ASCII.GetString(stringBytes, 0, stringLength);

		return rawString;
	}

	static MailBoxData.MessageAssetType GetResourceType(ref MSG_RESP_GOODSEMAILINFO_TEMP pGoodsEmailInfo, out int pResourceAmount)
	{
		pResourceAmount = 0;
		MailBoxData.MessageAssetType assetType = MailBoxData.MessageAssetType.Invalid;
		// The fields are tested in a fixed order and the first positive one wins, so a mail with
		// Money 50 and Crystal 20 yields Cash 50. When all are zero or negative, the result is
		// Invalid with amount 0.
		if(pGoodsEmailInfo.Money > 0)
		{
			pResourceAmount = pGoodsEmailInfo.Money;
			assetType = MailBoxData.MessageAssetType.Cash;
		}
		else if(pGoodsEmailInfo.Crystal > 0)
		{
			pResourceAmount = pGoodsEmailInfo.Crystal;
			assetType = MailBoxData.MessageAssetType.Juice;
		}
		else if(pGoodsEmailInfo.HonorPoint > 0)
		{
			pResourceAmount = pGoodsEmailInfo.HonorPoint;
			assetType = MailBoxData.MessageAssetType.StreetCred;
		}
		else if(pGoodsEmailInfo.HeroChip > 0)
		{
			pResourceAmount = pGoodsEmailInfo.HeroChip;
			assetType = MailBoxData.MessageAssetType.Shards;
		}
		else if(pGoodsEmailInfo.Credit > 0)
		{
			pResourceAmount = pGoodsEmailInfo.Credit;
			assetType = MailBoxData.MessageAssetType.Gold;
		}
		return assetType;
	}

    /// <summary>
    /// Sends a request to the server to get the list of mails.
    /// </summary>
    private static void ReloadListOfEmailsNotificationHandler()
    {
        // Clearing before the request keeps the pages the response appends from duplicating old
        // items; emailCount is replaced when the response arrives.
        mailBoxDataContainer.Data.Clear();
        skippedEmailCount = 0;
        // Fire off network request to refresh the list of messages

        MSG_REQUEST_GOODSEMAILINFO request = new MSG_REQUEST_GOODSEMAILINFO();
        JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.SendMessage(request);
    }

    private static void ClaimMessageAsset(int pAssetId)
    {
        MSG_REQUEST_CLAIMEMAILGOODS request = new MSG_REQUEST_CLAIMEMAILGOODS();
        request.AutoId = pAssetId;
        JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.SendMessage(request);
    }

    private static void OnMessageReceived_MSG_RESP_CLAIMEMAILGOODS(JALVEDOR.Network.IMessage pMsg)
    {
        MSG_RESP_CLAIMEMAILGOODS msg = NetMsg.Cast<MSG_RESP_CLAIMEMAILGOODS>(pMsg);
        // Only error codes 0 and 2 remove the item; any other code leaves the list unchanged.
        if (msg.ErrorCode == 0 || msg.ErrorCode == 2)
        {
            // Open and Delete Mail 
            bool removeOp = mailBoxDataContainer.Data.RemoveMailBoxItem(msg.AutoId);
            // The count and notification change only when an item with that AutoId was actually
            // present, so a repeated response does not lower the count twice.
            if (removeOp)
            {
                emailCount--;
                mailBoxDataContainer.NotifyChange();
            }
        }
    }
}
