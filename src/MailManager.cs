/*
 * Keeps the player's mailbox on the client. A singleton asks the server for the unread count and
 * the mail list, claims attachments one at a time or in batches, and grants the rewards through
 * the item and currency managers. When a claim comes back with the overflow code, the mail's award
 * is still granted from the local copy of the mail. Its id is then queued in a comma-separated
 * string saved to PlayerPrefs. The next count or list request sends that string as mailIdStr and
 * clears it once the server answers with data. LstMails and the count change only inside response
 * callbacks, not when a Send method returns, and changes are broadcast through OnMailCountChange.
 */
using System ;
using System . Collections ;
using System . Collections . Generic ;
using System . Text ;
using UnityEngine ;
using System . Globalization ;

public class MailManager
{
    /// <summary>
    /// Receives m_mailCount after each server response that changes it; RaiseMailCountChange passes
    /// the list length instead.
    /// </summary>
    public event Action < int > OnMailCountChange;

    /// <summary>
    /// Both attachment methods handle this response code in its own branch: each mail's award is
    /// still granted from its local copy and its id is queued for reporting.
    /// </summary>
    private const int MailItemOverflowCode = -4;

    /// <summary>
    /// Cap on what MailCount reports, read once in Init; when the switch is absent it falls back to
    /// 0, which makes MailCount read 0.
    /// </summary>
    private int m_mail_MaxCount;

    /// <summary>
    /// Comma-separated ids of mails claimed under the overflow code, for example "12,15". It is
    /// stored under the same PlayerPrefs key, so it survives a restart until a count or list
    /// response clears it.
    /// </summary>
    private string m_notSendedMailId;

    /// <summary>
    /// Unread count as last reported by the server, then lowered locally by each claim.
    /// </summary>
    private int m_mailCount;

    public int MailCount
    {
        get
        {
            // Example: the server reports 30 and the cap is 20, so MailCount is 20.
            return Mathf.Min(m_mail_MaxCount, m_mailCount);
        }
    }

    public List < MailData > LstMails;

    /// <summary>
    /// The static initializer runs the constructor while m_instance is still null, so this first
    /// object passes the guard and runs Init.
    /// </summary>
    private static MailManager m_instance = new MailManager();

    public MailManager()
    {
        // Any later new MailManager() logs and returns without Init, which leaves LstMails null on
        // that object; callers go through Instance.
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get MailManager");
            return;
        }

        Init();
    }

    public static MailManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Init()
    {
        m_mail_MaxCount = HSwitchManager.GetOrDefault("Mail_MaxCount", 0);

        LstMails = new List < MailData >();

        m_notSendedMailId = string.Empty;
        // Restores ids queued in an earlier session.
        if (PlayerPrefs.HasKey("m_notSendedMailId"))
        {
            m_notSendedMailId = PlayerPrefs.GetString("m_notSendedMailId");
        }
    }

    /// <summary>
    /// Sends LstMails.Count rather than m_mailCount, so listeners can receive a different number
    /// here than after a server response.
    /// </summary>
    public void RaiseMailCountChange()
    {
        if (OnMailCountChange != null)
        {
            OnMailCountChange(LstMails.Count);
        }
    }

    /// <summary>
    /// 收取邮件奖励
    /// </summary>
    public void ReceiveMailReward(MailData mail)
    {
        ItemManager.Instance.AddItems(mail.award, DlogMoneyFlowReason.Subscription, DlogItemFlowReason.Subscription, false);
        // Stores whole seconds from the epoch, shifted by the time-zone offset, up to now; the int
        // cast drops the fraction.
        UserProfilePersistence.Instance.UserProfile.readSubscriptionTime = (int)(HTimeManager.instance.now - HTimeManager.Epoch.Add(HTimeManager.timeZone)).TotalSeconds;
        // Committed after the timestamp is set, so the read time is saved with the profile.
        UserProfilePersistence.Instance.CommitProfile();
        RaiseMailCountChange();
    }

    public List < MailData > GetUnReadMails()
    {
        // A readFlag of 0 marks an unread mail.
        return LstMails.FindAll(mail => mail.readFlag == 0);
    }

    /// <summary>
    /// Credits a FreeGiftResource field by field and skips zero or negative amounts; each change is
    /// made with saving turned off, and one SaveProfile at the end persists them all. A null
    /// argument does nothing.
    /// </summary>
    public void AddMailItem(FreeGiftResource rewards)
    {
        if (rewards == null)
        {
            return;
        }

        if (rewards.coin > 0)
        {
            // The coin is added before logging, so GetCoin reports the balance after the credit.
            CurrencyManager.Instance.AddCoin(rewards.coin, isSaveProfile: false);

            //dlog start
            HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel()
                , (int)EMoneyType.Coin
                , rewards.coin
                , CurrencyManager.Instance.GetCoin()
                , 0
                , (int)DlogMoneyFlowReason.Mail
                , 0
                , "");
            //dlog end
        }

        if (rewards.diamond > 0)
        {
            CurrencyManager.Instance.AddDiamond(rewards.diamond, isSaveProfile:false);
            //dlog start
            HSDKManager.DlogMoneyFlow(ExpManager.Instance.GetPlayerLevel(),
                (int)EMoneyType.Diamond,
                rewards.diamond,
                CurrencyManager.Instance.GetDiamond(),
                0,
                (int)DlogMoneyFlowReason.Mail,
                0,
                "");
            //dlog end
        }

        // Power and honor are credited without a money-flow log entry, unlike coin and diamond.
        if (rewards.power > 0)
            CurrencyManager.Instance.AddStrength(rewards.power, isSaveProfile: false);

		if (rewards.honor > 0)
			LadderManager.Instance.ChangeHonor(rewards.honor);

		if (rewards.items != null)
		{
			for (int i = 0; i < rewards.items.Length; i ++)
			{
                ItemManager.Instance.ChangeItemCount(rewards.items[i].id, rewards.items[i].num, false);

                //dlog start
			    int itemId = rewards.items[i].id;
			    // Logged after the change, so GetItemCount reports the updated count next to the
			    // amount added.
			    HSDKManager.DlogItemFlow(6, itemId, ItemManager.Instance.GetItemCount(itemId), rewards.items[i].num, (int)DlogItemFlowReason.Mail, 0, 0, "");
                //dlog end
			}
		}

		// This one save covers every credit above.
		ItemManager.Instance.SaveProfile();
    }

    public void SendGetMailCount()
    {
        CmdUp up = new CmdUp(true);
        up.isSerializable = false;
        // Piggybacks the queued overflow ids on the request; when the queue is empty, no data
        // dictionary is sent.
        if (!string.IsNullOrEmpty(m_notSendedMailId))
        {
            up.data = new Dictionary<string, object>()
                {                
                    {"mailIdStr", m_notSendedMailId}
                };
        }

        HClientManager.instance.SendByAuthenticate<GetMailNew_Down>(HClientManager.URL_MAIL_GETCOUNT, up,
            (isSuccess, data) =>
            {
                if (isSuccess && data.code == 0)
                {
                    // The queue is cleared only when the response carries data, so a failed or
                    // empty reply keeps the ids for the next request.
                    if (data.data != null)
                    {
                        m_notSendedMailId = string.Empty;
                        PlayerPrefs.SetString("m_notSendedMailId", m_notSendedMailId);

                        m_mailCount = data.data.newNum;
                        if (OnMailCountChange != null)
                        {
                            OnMailCountChange(m_mailCount);
                        }     
                    }
                }
                else
                {
                    HDebug.Log("----SendGetMailCount Fail----------");
                }
            });
    }

    /// <summary>
    /// Replaces LstMails with the server's list and refreshes the count. The callback gets true on
    /// any code-0 response, even one without data, and false on a failed request or a non-zero
    /// code.
    /// </summary>
    public void SendGetMailList(Action<bool> callback)
    {
        CmdUp up = new CmdUp(true);
        up.isSerializable = false;
        if (!string.IsNullOrEmpty(m_notSendedMailId))
        {
            up.data = new Dictionary<string, object>()
                {                
                    {"mailIdStr", m_notSendedMailId}
                };
        }

        HClientManager.instance.SendByAuthenticate<GetMailList_Down>(HClientManager.URL_MAIL_GETLIST, up,
           (isSuccess, data) =>
           {
               if (isSuccess && data.code == 0)
               {
                   if (data.data != null)
                   {
                       m_notSendedMailId = string.Empty;
                       PlayerPrefs.SetString("m_notSendedMailId", m_notSendedMailId);

                       // Cleared before refilling so the list mirrors only the latest response.
                       LstMails.Clear();
                       // When ranks are hidden, arena and PvE rank mails are left out of LstMails,
                       // while newNum is still taken as the server sent it.
                       if(RaceManager.instance.IsShowRank())
                       {
                           LstMails.AddRange(data.data.mailList);
                       }
                       else
                       {
                           LstMails.AddRange(Array.FindAll(data.data.mailList, it => it.source != MailType.ArenaRank && it.source != MailType.PveRank));
                       }
                       
                       m_mailCount = data.data.newNum;
                       if (OnMailCountChange != null)
                       {
                           OnMailCountChange(m_mailCount);
                       }

                       if (callback != null)
                       {
                           callback(true);
                       }
                   }
                   else
                   {
                       if (callback != null)
                       {
                           callback(true);
                       }
                    }
               }
               else
               {
                   if (callback != null)
                   {
                       callback(false);
                   }   

                   HDebug.Log("----SendGetMailList Fail----------");
               }
           });
    }


    /// <summary>
    /// Claims one mail's attachment. All three outcomes remove the mail from LstMails when it is
    /// present and lower m_mailCount by one, even when the id was not found in the list.
    /// </summary>
    public void SendAttachmentSingle(int id, Action<FreeGiftResource> callback, Action callback_fail)
    {
        CmdUp up = new CmdUp(true);
        up.Add("mailId", id);

        HClientManager.instance.SendByAuthenticate<FreeGiftResource>(HClientManager.URL_MAIL_ATTACHMENTSINGLE, up,
           (isSuccess, data) =>
           {
               if (isSuccess && data.code == 0)
               {
                   for (int i = 0; i < LstMails.Count; i++)
                   {
                       if (LstMails[i].mailId == id)
                       {
                           LstMails.RemoveAt(i);
                           break;
                       }
                   }

                   m_mailCount--;
                   if (OnMailCountChange != null)
                   {
                       OnMailCountChange(m_mailCount);
                   }

                   // Grants the rewards returned by the server, not the local mail's award.
                   ItemManager.Instance.AddItems(data.data, DlogMoneyFlowReason.Mail, DlogItemFlowReason.Mail);
                   if (callback != null)
                   {
                       callback(data.data);
                   }
               }
               else if (data.code == MailItemOverflowCode)
               {
                   // Stays null when the id is not in LstMails; the callback then receives null
                   // and nothing is granted.
                   FreeGiftResource m_reward = null;
                 
                   for (int i = 0; i < LstMails.Count; i++)
                   {
                       if (LstMails[i].mailId == id)
                       {
                           //邮件未领取成功
                           if (string.IsNullOrEmpty(m_notSendedMailId))
                           {
                               // Example: a queue of "12" plus id 15 becomes "12,15".
                               m_notSendedMailId = id.ToString();
                           }
                           else
                           {
                               m_notSendedMailId += "," + id.ToString();
                           }

                           // Saved at once, so the queued id survives a restart before the next
                           // count or list request.
                           PlayerPrefs.SetString("m_notSendedMailId", m_notSendedMailId);

                           // Captured before RemoveAt drops the mail from the list.
                           m_reward = LstMails[i].award;
                           LstMails.RemoveAt(i);
                           break;
                       }
                   }

                   m_mailCount--;
                   if (OnMailCountChange != null)
                   {
                       OnMailCountChange(m_mailCount);
                   }

                   if(m_reward != null)
                   {
                       ItemManager.Instance.AddItems(m_reward, DlogMoneyFlowReason.Mail, DlogItemFlowReason.Mail);
                   }

                   if (callback != null)
                   {
                       callback(m_reward);
                   }
               }
               else
               {
                   // On any other failure the mail is still removed and counted down, and
                   // callback_fail runs before listeners hear the new count.
                   for (int i = 0; i < LstMails.Count; i++)
                   {
                       if (LstMails[i].mailId == id)
                       {
                           LstMails.RemoveAt(i);
                           break;
                       }
                   }

                   m_mailCount--;

                   
                   if (callback_fail != null)
                   {
                       callback_fail();
                   }
                   if (OnMailCountChange != null)
                   {
                       OnMailCountChange(m_mailCount);
                   }

                   HDebug.Log("----SendAttachmentSingle Fail----------");
               }
           });
    }

    /// <summary>
    /// Claims several mails in one request, with the same three outcomes as the single claim.
    /// </summary>
    public void SendAttachmentMulti(List<int> lstId, Action<FreeGiftResource> callback, Action callback_fail)
    {
        // A null or empty list fails at once, without a request.
        if (lstId == null || lstId.Count < 1)
        {
            if (callback_fail != null)
            {
                callback_fail();
            }
            return;
        }

        CmdUp up = new CmdUp(true);
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < lstId.Count; i++)
        {
            s.Append(lstId[i]);
            s.Append(',');
        }
        // Drops the trailing comma: ids [3, 7] build "3,7," and send "3,7".
        s.Remove(s.Length - 1, 1);
        up.Add("mailIdAry", s.ToString());

        HClientManager.instance.SendByAuthenticate<FreeGiftResource>(HClientManager.URL_MAIL_ATTACHMENTMULTI, up,
           (isSuccess, data) =>
           {
               if (isSuccess && data.code == 0)
               {
                   // Each id removes at most one matching mail; the break stops the inner loop
                   // right after RemoveAt shifts the indices.
                   for (int i = 0; i < lstId.Count; i++)
                   {
                       for (int j = 0; j < LstMails.Count; j++)
                       {
                           if (LstMails[j].mailId == lstId[i])
                           {
                               LstMails.RemoveAt(j);
                               break;
                           }
                       }
                   }

                   // Subtracts the number of requested ids, including any that were not found
                   // locally.
                   m_mailCount -= lstId.Count;
                   if (OnMailCountChange != null)
                   {
                       OnMailCountChange(m_mailCount);
                   }

                   ItemManager.Instance.AddItems(data.data, DlogMoneyFlowReason.Mail, DlogItemFlowReason.Mail);
                   if (callback != null)
                   {
                       callback(data.data);
                   }
               }
               else if (data.code == MailItemOverflowCode)
               {
                   // Starts empty and takes in each found mail's award through
                   // CombineFreeGiftResource, so one grant and one callback cover the whole batch.
                   FreeGiftResource m_reward = new FreeGiftResource();

                   for (int i = 0; i < lstId.Count; i++)
                   {
                       for (int j = 0; j < LstMails.Count; j++)
                       {
                           if (LstMails[j].mailId == lstId[i])
                           {
                               if (string.IsNullOrEmpty(m_notSendedMailId))
                               {
                                   m_notSendedMailId = LstMails[j].mailId.ToString();
                               }
                               else
                               {
                                   m_notSendedMailId += "," + LstMails[j].mailId.ToString();
                               }

                               CommonAwardManager.Instance.CombineFreeGiftResource(m_reward, LstMails[j].award);

                               LstMails.RemoveAt(j);
                               break;
                           }
                       }
                   }

                   // Saved once after the loop, rather than per id as in the single claim.
                   PlayerPrefs.SetString("m_notSendedMailId", m_notSendedMailId);

                   m_mailCount -= lstId.Count;
                   if (OnMailCountChange != null)
                   {
                       OnMailCountChange(m_mailCount);
                   }

                   ItemManager.Instance.AddItems(m_reward, DlogMoneyFlowReason.Mail, DlogItemFlowReason.Mail);
                   if (callback != null)
                   {
                       callback(m_reward);
                   }
               }
               else
               {
                   // On failure the batch leaves LstMails and the count unchanged, unlike the
                   // single claim.
                   if (callback_fail != null)
                   {
                       callback_fail();
                   }

                   HDebug.Log("----SendAttachmentMulti Fail----------");
               }
           });
    }


    #region JsonStruct ---------------------------------------------------------
    #region Down 单体服性质下

    private class GetMailNew_Down
    {
        public int newNum;
    }

    private class GetMailList_Down
    {
        public int newNum;
        public MailData[] mailList;
    }

    /// <summary>
    /// One mail entry as received in the list response; source decides whether rank filtering drops
    /// it.
    /// </summary>
    public class MailData
    {
        /// <summary> 邮件编号 </summary>
        public int mailId;
        /// <summary> 标题 </summary>
        public string title; 
        /// <summary> 过期时间 </summary>
        public int expire;
        /// <summary> 是否读取，取值-0未读|1已读 </summary>
        public int readFlag;
        /// <summary> 是否领取附件，取值-0未领取|1已领取 </summary>
        public int attachmentFlag;
        /// <summary> 附件（虚拟货币及道具等） </summary>
        public FreeGiftResource award;

        public MailType source;
    }
    #endregion
   
    #endregion

}
