/*
 * Classifies an incoming M1 message string and fills the caller's MessageData with its type and,
 * for some kinds, its text, question id, member account, time or entry code. The string is split
 * into "|||" fields, a marker substring picks the family (extended, chatroom, file or plain), and
 * key=value fields such as subtype=, bizid= or message= are found by scanning every field.
 * Extended messages pass through two checks in turn: the first handles question types 1001 and
 * 1002, then a second chain reads the type field again for the other extended types. Contact names
 * come from awaited Global.SQLiteClient lookups, and one group case calls
 * Global.MainPage.BeRemoved.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;
using log4net;
using System.Media;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Windows.Threading;

namespace DaldaNex
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Results are written into data, not returned, and any property a branch does not assign
        /// keeps the value the caller gave it. The early returns only stop processing, so data may
        /// already be partly filled when they happen.
        /// </summary>
        private async Task ReceiveM1MessageAsync(string decodedString, MessageData data)
        {
            // Split with an empty separator array splits on white space, and "|||" has none, so
            // this yields the one-element array { "|||" }, which is then used as the field
            // delimiter.
            string[] strSeperator = "|||".Split(new string[] { }, StringSplitOptions.None);

            // Fields keep their order, and the extended branches read index 1 as the type field;
            // for example "m1_extend_msg@@@cymera-oncon@@@v1.0|||type=1001|||subtype=1|||bizid=42"
            // gives the header, "type=1001", "subtype=1" and "bizid=42".
            string[] strSplit = decodedString.Split(strSeperator, StringSplitOptions.None);

            // The marker may appear anywhere in the string. This block handles only types 1001 and
            // 1002; the else-if further down tests the same marker, so an extended message that
            // does not return here also reaches that second chain.
            if (decodedString.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0)/*扩展消息*/
            {
                string[] strSub = decodedString.Split(strSeperator, StringSplitOptions.None);

                // A string with no "|||" gives a single field and so has no type field, and
                // processing stops.
                if (strSub.Count() > 1)
                {
                    string strType = strSub[1];

                    if (strType == "type=1001")/*快速响应*/
                    {
                        string strSubType = string.Empty;
                        string strBizId = string.Empty;
                        // Every field is scanned, and a later match overwrites an earlier one. The
                        // key is found anywhere in the field, but the value is taken from
                        // character 8 (6 for bizid=) onward, which is the value when the field
                        // starts with the key: "subtype=3" gives "3".
                        foreach (string item in strSplit)
                        {
                            if (item.IndexOf("subtype=") >= 0)
                            {
                                strSubType = item.Substring(8, item.Length - 8);
                            }
                            else if (item.IndexOf("bizid=") >= 0)
                            {
                                strBizId = item.Substring(6, item.Length - 6);
                            }
                        }

                        // Both values are required. If either is missing nothing is set here and
                        // the method goes on to the second extended chain, where type=1001 matches
                        // no branch.
                        if (!string.IsNullOrEmpty(strSubType) && !string.IsNullOrEmpty(strBizId))
                        {
                            data.QuestionId = strBizId;

                            if (strSubType == "1")/*文字消息*/
                            {
                                string strText = string.Empty;
                                string conc = "text=";
                                // Because of the break, the first field holding "text=" is used,
                                // whereas the message= scans below keep the last match.
                                foreach (string item in strSplit)
                                {
                                    if (item.IndexOf(conc) >= 0)
                                    {
                                        strText = item.Substring(conc.Length, item.Length - conc.Length);
                                        break;
                                    }
                                }

                                data.MessageContent = strText;
                                data.MessageType = MessageData.ClientMessageType.NormalText;
                            }
                            else if (strSubType == "2")/*动态消息*/
                            {
                                data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                            }
                            else if (strSubType == "3")/*图片消息*/
                            {
                                data.MessageType = MessageData.ClientMessageType.Picture;
                            }
                            else if (strSubType == "4")/*语音消息*/
                            {
                                data.MessageType = MessageData.ClientMessageType.Voice;
                            }
                            else if (strSubType == "5")/*视频消息*/
                            {
                                data.MessageType = MessageData.ClientMessageType.Video;
                                // The video subtype is the only one in this branch that marks the
                                // message as a chatroom message.
                                data.IsChatroom = true;
                            }
                            else if (strSubType == "6")/*位置消息*/
                            {
                                data.MessageType = MessageData.ClientMessageType.Location;
                            }
                            else if (strSubType == "7")/*抖动消息*/
                            {
                                data.MessageType = MessageData.ClientMessageType.Shake;
                            }
                            else if (strSubType == "51")/*系统通知*/
                            {
                                string strText = string.Empty;
                                string conc = "message=";
                                // With no break, the last message= field wins, and if none exists
                                // the content becomes an empty string.
                                foreach (string item in strSplit)
                                {
                                    if (item.IndexOf(conc) >= 0)
                                    {
                                        strText = item.Substring(conc.Length, item.Length - conc.Length);
                                    }
                                }

                                data.MessageType = MessageData.ClientMessageType.SystemNotify;
                                if (string.IsNullOrEmpty(strText))
                                {
                                    data.MessageContent = "";
                                }
                                else
                                {
                                    data.MessageContent = strText;
                                }
                            }
                        }
                    }
                    else if (strType == "type=1002")/*提问结束*/
                    {
                        string strSubType = string.Empty;
                        string strBizId = string.Empty;
                        foreach (string item in strSplit)
                        {
                            if (item.IndexOf("subtype=") >= 0)
                            {
                                strSubType = item.Substring(8, item.Length - 8);
                            }
                            else if (item.IndexOf("bizid=") >= 0)
                            {
                                strBizId = item.Substring(6, item.Length - 6);
                            }
                        }

                        // Here a missing subtype or bizid returns at once, whereas type 1001 falls
                        // through to the later checks.
                        if (strSubType != string.Empty && strBizId != string.Empty)
                        {
                            data.QuestionId = strBizId;
                            // Only subtype 1 fills the type and text; any other subtype sets
                            // QuestionId and nothing else.
                            if (strSubType == "1")
                            {
                                data.MessageType = MessageData.ClientMessageType.SystemNotify;
                                string strText = string.Empty;
                                string conc = "message=";
                                foreach (string item in strSplit)
                                {
                                    if (item.IndexOf(conc) >= 0)
                                    {
                                        strText = item.Substring(conc.Length, item.Length - conc.Length);
                                    }
                                }

                                if (string.IsNullOrEmpty(strText))
                                {
                                    data.MessageContent = "";
                                }
                                else
                                {
                                    data.MessageContent = strText;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }
            }

            // This test runs before the second extended test, so a string holding both markers is
            // treated as a chatroom notice. The type is set first, so it stays SystemNotify even
            // when opt is neither invite nor kick and the content is left unchanged.
            if (decodedString.IndexOf("m1_chatroom_msg@@@cymera-oncon@@@v1.0") >= 0)/*沟通讨论组消息*/
            {
                data.MessageType = MessageData.ClientMessageType.SystemNotify;

                string[] memberList = new string[] { };
                string noticeType = string.Empty;
                string operater = string.Empty;

                foreach (string item in strSplit)
                {
                    string temp = item;
                    if (temp.IndexOf("userJID=") >= 0)
                    {
                        string userId = temp.Substring(8, temp.Length - 8);
                        data.MemberAccount = userId;

                        // One lookup is awaited for each userJID field. An empty or null name
                        // falls back to the raw id.
                        string userName = await Global.SQLiteClient.QueryCompanyContactName(userId);
                        if (string.IsNullOrEmpty(userName))
                        {
                            operater = userId;
                        }
                        else
                        {
                            operater = userName;
                        }
                    }
                    else if (temp.IndexOf("memberJID=") >= 0)
                    {
                        string memberArr = temp.Substring(10, temp.Length - 10);
                        // Members are separated by "&&", so "memberJID=a&&b" gives a and b.
                        // Without a memberJID field the list stays empty and the loops below add
                        // nothing.
                        memberList = memberArr.Split(new string[] { "&&" }, StringSplitOptions.None);
                    }
                    else if (temp.IndexOf("opt=") >= 0)
                    {
                        noticeType = temp.Substring(4, temp.Length - 4);
                    }
                    else if (temp.IndexOf("timestamp=") >= 0)
                    {
                        // The timestamp is stored as text without parsing.
                        data.SenderTime = temp.Substring(10, temp.Length - 10);
                    }
                }

                string operaterRealName = operater;

                // For example, operator "A" and members a and b with no stored names give
                // "A邀请a,b,沟通讨论"; every member, including the last, is followed by a comma.
                if (noticeType == "invite")
                {
                    data.MessageContent = operaterRealName + "邀请";

                    for (int i = 0; i < memberList.Count(); i++)
                    {
                        string item = memberList[i];
                        // Lookups run one after another, with one await per member.
                        string memberName = await Global.SQLiteClient.QueryCompanyContactName(item);
                        string memberRealName = memberName;
                        if (string.IsNullOrEmpty(memberRealName))
                        {
                            memberRealName = item;
                        }
                        data.MessageContent += memberRealName + ",";
                    }

                    data.MessageContent += "沟通讨论";
                }
                else if (noticeType == "kick")
                {
                    // The kick notice leaves out the operator: members a and b give "a b 退出了讨论组",
                    // with each name followed by a space.
                    data.MessageContent = string.Empty;

                    for (int i = 0; i < memberList.Count(); i++)
                    {
                        string item = memberList[i];

                        string memberName = await Global.SQLiteClient.QueryCompanyContactName(item);
                        string memberRealName = memberName;
                        if (string.IsNullOrEmpty(memberRealName))
                        {
                            memberRealName = item;
                        }
                        data.MessageContent += memberRealName + " ";
                    }
                    data.MessageContent += "退出了讨论组";
                }
            }
            else if (decodedString.IndexOf("m1_extend_msg@@@cymera-oncon@@@v1.0") >= 0)/*修改扩展消息*/
            {
                string[] s = decodedString.Split(strSeperator, StringSplitOptions.None);

                if (s.Count() > 1)
                {
                    string msgType = s[1];

                    if (msgType == "type=0")/*文字消息*/
                    {

                    }
                    else if (msgType == "type=1")/*企业信息呈现*/
                    {
                        data.MessageType = MessageData.ClientMessageType.CompanyInfo;
                    }
                    else if (msgType == "type=2")/*地理位置分享*/
                    {
                        data.MessageType = MessageData.ClientMessageType.Location;
                    }
                    else if (msgType == "type=3")/*动态图片分享*/
                    {
                        data.MessageType = MessageData.ClientMessageType.DynamicPicture;
                    }
                    else if (msgType == "type=4")/*图片语音分享*/
                    {
                        data.MessageType = MessageData.ClientMessageType.VoicePicture;
                    }
                    else if (msgType == "type=5")/*闪图分享*/
                    {
                        data.MessageType = MessageData.ClientMessageType.FlashPicture;
                    }
                    else if (msgType == "type=7")/*日程信息*/
                    {

                    }
                    else if (msgType == "type=8")/*文件传输*/
                    {
                        data.MessageType = MessageData.ClientMessageType.SendFile;
                    }
                    else if (msgType == "type=9")/*群聊通知*/
                    {
                        data.MessageType = MessageData.ClientMessageType.ChatroomNotify;
                    }
                    else if (msgType == "type=10")/*关注通知*/
                    {
                        data.MessageType = MessageData.ClientMessageType.FocuseNotify;
                    }
                    else if (msgType == "type=11")/*音乐分享*/
                    {
                        data.MessageType = MessageData.ClientMessageType.Music;
                    }
                    else if (msgType == "type=12")/*添加公众号消息*/
                    {
                        data.MessageType = MessageData.ClientMessageType.PublicAccountNotify;
                    }
                    else if (msgType == "type=13")/*应用消息通知*/
                    {
                        data.MessageType = MessageData.ClientMessageType.AppNotify;
                    }
                    else if (msgType == "type=14")/*链接消息*/
                    {
                        data.MessageType = MessageData.ClientMessageType.LinkText;
                    }
                    else if (msgType == "type=15")/*应用分享*/
                    {
                        string strSubType = string.Empty;
                        string strGroupId = string.Empty;
                        string strThdAppId = string.Empty;
                        string strThdRoomId = string.Empty;
                        // Unlike the other type branches, this one does not set MessageType.
                        foreach (string item in strSplit)
                        {
                            if (item.IndexOf("subtype=") >= 0)
                            {
                                strSubType = item.Substring(8, item.Length - 8);
                            }
                            else if (item.IndexOf("groupId=") >= 0)
                            {
                                strGroupId = item.Substring(8, item.Length - 8);
                            }
                            else if (item.IndexOf("thdappid=") >= 0)
                            {
                                strThdAppId = item.Substring(9, item.Length - 9);
                            }
                            else if (item.IndexOf("thdroomid=") >= 0)
                            {
                                strThdRoomId = item.Substring(10, item.Length - 10);
                            }
                        }

                        // Subtype 1 does nothing. For subtype 2, the bare group id is joined with
                        // Global.ChatRoomDomain and passed to BeRemoved; an absent groupId field
                        // passes the domain alone.
                        if (strSubType == "1")/*自动解散*/
                        {
                        }
                        else if (strSubType == "2")
                        {

                            Global.MainPage.BeRemoved(strGroupId + Global.ChatRoomDomain);
                        }
                    }
                    else if (msgType == "type=16")/*网站分享*/
                    {
                        data.MessageType = MessageData.ClientMessageType.LinkText;
                        string text = string.Empty;
                        string code = string.Empty;
                        foreach (string item in strSplit)
                        {
                            // Here the value is cut from just after the key wherever the key sits
                            // in the field, not from a fixed offset.
                            if (item.IndexOf("webhtml=") >= 0)
                            {
                                text = item.Substring(item.IndexOf("webhtml=") + 8); ;

                            }
                            else if (item.IndexOf("entercode=") >= 0)
                            {
                                code = item.Substring(item.IndexOf("entercode=") + 10);
                            }
                        }

                        // With no webhtml field the method ends with only MessageType set, so
                        // EnterCode is not assigned.
                        if (string.IsNullOrEmpty(text))
                        {
                            return;
                        }
                        data.EnterCode = code;
                        // The webhtml value is decoded from Base64 and read as UTF-8. An invalid
                        // Base64 value makes Convert.FromBase64String throw a FormatException,
                        // which leaves this method, since only the Replace call is inside the try.
                        byte[] outputb = Convert.FromBase64String(text);
                        string orgStr = Encoding.UTF8.GetString(outputb, 0, outputb.Length);
                        try
                        {
                            // Every ampersand is removed from the decoded text before it becomes
                            // the message content.
                            orgStr = orgStr.Replace("&", "");
                        }
                        catch(Exception ex)
                        {
                            Global.Log.Error(ex.Message.ToString());
                        }
                        data.MessageContent = orgStr;
                    }
                    else if (msgType == "type=20")/*头条：标题+图片*/
                    {
                        data.MessageType = MessageData.ClientMessageType.PubPicAndText;
                    }
                    else if (msgType == "type=23")/*任务：标题+图片*/
                    {

                    }
                    else if (msgType == "type=24")/*群共享文件通知*/
                    {

                    }
                    else if (msgType == "type=25")/*邮箱分享*/
                    {

                    }
                    else if (msgType == "type=28")/*抖一抖消息*/
                    {
                        data.MessageType = MessageData.ClientMessageType.Shake;
                    }
                    else if (msgType == "type=1003")/*专家提问提问*/
                    {
                        string subType = string.Empty;
                        string text = string.Empty;
                        string expertsNo = string.Empty;
                        // SystemNotify is set before the subtype is read, so subtypes other than
                        // 52, 53 and 54 still get this type, and their content stays unchanged.
                        data.MessageType = MessageData.ClientMessageType.SystemNotify;
                        foreach (string item in strSplit)
                        {
                            // Each field is trimmed first, so leading white space does not shift
                            // the fixed offsets 8 and 10 used below.
                            string temp = item.Trim();

                            if (temp.IndexOf("subtype=") >= 0)
                            {
                                subType = temp.Substring(8, temp.Length - 8);
                            }
                            else if (temp.IndexOf("message=") >= 0)
                            {
                                text = temp.Substring(8, temp.Length - 8);
                            }
                            else if (temp.IndexOf("expertsNo=") >= 0)
                            {
                                expertsNo = temp.Substring(10, temp.Length - 10);
                            }
                        }

                        if (subType == "52")
                        {
                            // Text sent with the message takes the place of the default closing
                            // phrase.
                            if (!string.IsNullOrEmpty(text))
                            {
                                data.MessageContent = text;
                            }
                            else
                            {
                                data.MessageContent = " 结束了本次交流";
                            }
                        }
                        else if (subType == "53")/*邀请专家加入*/
                        {
                            if (!string.IsNullOrEmpty(text))
                            {
                                data.MessageContent = text;
                            }
                            else
                            {
                                // The expert name is looked up only when no message text came with
                                // the notice. If no expertsNo field exists, an empty id is passed
                                // to the query and the fallback name is empty.
                                string experterName = await Global.SQLiteClient.QueryCompanyContactName(expertsNo);
                                string experterRealName = experterName;
                                if (string.IsNullOrEmpty(experterRealName))
                                {
                                    experterRealName = expertsNo;
                                }
                                data.MessageContent = experterRealName + " 专家已进入讨论组";
                            }
                        }
                        else if (subType == "54")/*通知专家离开*/
                        {
                            if (string.IsNullOrEmpty(text))
                            {
                                data.MessageContent = "";
                            }
                            else
                            {
                                data.MessageContent = text;
                            }
                        }
                    }
                    else if (msgType == "type=1004")/*专家提问提问*/
                    {

                    }
                }
            }
            else if (decodedString.IndexOf("m1_file_msg@@@cymera-oncon@@@v1.0") >= 0)
            {
                // The filetype is searched in the whole string, not in a parsed field, and pic is
                // tested first. A file message with none of the three filetypes keeps its earlier
                // MessageType.
                if (decodedString.IndexOf("filetype=pic") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Picture;
                }
                else if (decodedString.IndexOf("filetype=call") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Voice;
                }
                else if (decodedString.IndexOf("filetype=video") >= 0)
                {
                    data.MessageType = MessageData.ClientMessageType.Video;
                }
            }
            else
            {
                // Only a string containing none of the three markers gets NormalText here.
                data.MessageType = MessageData.ClientMessageType.NormalText;
            }
        }

    }
}
