/*
 * Models one quick-handling case, with the same case, state and attachment fields as the expert
 * request plus a list of function links. The JObject constructor fills it from a detail-response
 * row: named keys are copied into string properties, and the image, voice and scan arrays become
 * attachment lists. StateDesc and GetStateDesc map the state code to a label. Convert builds a
 * MessageCenterRecord with AccountType 2 and RecordType 2. GetAllAttachment joins images, voices
 * and scans.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    /// <summary>
    /// 单客服
    /// </summary>
    public class ShortProcess
    {
        /// <summary>
        /// All four lists start empty. The JSON constructor appends to the first three;
        /// FunctionUrlTypes is only ever filled by callers.
        /// </summary>
        List<YwQuestionAttachment> imglist = new List<YwQuestionAttachment>();
        List<YwQuestionAttachment> voicelist = new List<YwQuestionAttachment>();
        List<YwQuestionAttachment> scanCodeslist = new List<YwQuestionAttachment>();
        List<YwQuestionAttachment> functionUrlTypeslist = new List<YwQuestionAttachment>();

        /// <summary>
        /// Only Title and Content default to ""; the other string properties stay null until set.
        /// </summary>
        public ShortProcess()
        {
            Title = "";
            Content = "";         
        }

        /// <summary>
        /// 从详情接口返回的 Row 填充, 字段同快处件详情接口(querySpInfo)
        /// </summary>
        public ShortProcess(JObject data) : this()
        {
            // Chaining to this() runs first, so Title and Content are already "" before the keys
            // are read. Any key missing from data yields null through GetValue. CreateTimeL,
            // DoneTime, EndTime and OperTag are never read from data and stay null.
            Sid = GetValue(data, "sid");
            SpName = GetValue(data, "sp_name");
            SerialNo = GetValue(data, "serial_no");
            State = GetValue(data, "sp_status");
            SpDesc = GetValue(data, "sp_desc");
            // If sp_content is missing, Content keeps the "" set by this() instead of becoming
            // null.
            Content = GetValue(data, "sp_content") ?? Content;
            DoneContent = GetValue(data, "done_content");
            CreateTime = GetValue(data, "create_time");
            CreatorId = GetValue(data, "creator_id");
            CreatorName = GetValue(data, "creator_name");
            CurrentHandlerId = GetValue(data, "current_handler_id");
            CurrentHandlerName = GetValue(data, "current_handler_name");
            TurnFlag = GetValue(data, "turn_flag");
            TurnFromId = GetValue(data, "turn_from_id");
            TurnFromName = GetValue(data, "turn_from_name");
            ImGroupId = GetValue(data, "im_group_id");
            LastModifyTime = GetValue(data, "last_modify_time");
            RetreatFlag = GetValue(data, "retreat_flag");
            RetreatContent = GetValue(data, "retreat_content");
            Position = GetValue(data, "position");
            NeedDoneDate = GetValue(data, "need_done_date");
            // These hold the ToString text of the whole token. For an array, that is its JSON
            // text, not a single address.
            ImgsUrl = GetValue(data, "camera_list");
            VoicesUrl = GetValue(data, "voice_list");
            ScanCodesUrl = GetValue(data, "scancode_list");
            // 图片和扫描件取 VALUE/TYPE, 音频取 ATTACHMENT_URL
            foreach (JToken item in data["camera_list"] ?? new JArray())
            {
                // A missing camera_list key becomes an empty JArray, so the loop does nothing.
                // Entries without VALUE are skipped, and a missing TYPE leaves type null. For
                // example, [{"VALUE":"a.jpg","TYPE":"1"},{"TYPE":"2"}] adds one image with value
                // "a.jpg" and type "1".
                if (item["VALUE"] != null)
                    imglist.Add(new YwQuestionAttachment() { value = item["VALUE"].ToString(), type = item["TYPE"] != null ? item["TYPE"].ToString() : null });
            }
            foreach (JToken item in data["voice_list"] ?? new JArray())
            {
                // Voice entries take their value from ATTACHMENT_URL instead of VALUE, and their
                // type is always set to "voice"; entries without ATTACHMENT_URL are skipped.
                if (item["ATTACHMENT_URL"] != null)
                    voicelist.Add(new YwQuestionAttachment() { value = item["ATTACHMENT_URL"].ToString(), type = "voice" });
            }
            foreach (JToken item in data["scancode_list"] ?? new JArray())
            {
                // Scan entries follow the same rule as images: VALUE is required, and TYPE is
                // optional.
                if (item["VALUE"] != null)
                    scanCodeslist.Add(new YwQuestionAttachment() { value = item["VALUE"].ToString(), type = item["TYPE"] != null ? item["TYPE"].ToString() : null });
            }
        }

        private static string GetValue(JObject data, string key)
        {
            // Returns the token's text when the key exists and null when it is absent. A JSON
            // string gives its text without quotes, and a number such as 2 gives "2", which
            // StateDesc and Convert can read.
            return data[key] != null ? data[key].ToString() : null;
        }

        /// <summary>
        /// 业务ID
        /// </summary>
        public string Sid { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 事件描述
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 办结描述
        /// </summary>
        public string DoneContent { get; set; }
        /// <summary>
        /// 回退描述
        /// </summary>
        public string RetreatContent { get; set; }
        /// <summary>
        /// 回退标志
        /// </summary>
        public string RetreatFlag { get; set; }
        /// <summary>
        /// 特情类型名称
        /// </summary>
        public string SpName { get; set; }
        /// <summary>
        /// 特情描述
        /// </summary>
        public string SpDesc { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string SerialNo { get; set; }
        /// <summary>
        /// 业务状态
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 创建时间(长整形)
        /// </summary>
        public string CreateTimeL { get; set; }
        /// <summary>
        /// 办结时间
        /// </summary>
        public string DoneTime { get; set; }
        /// <summary>
        /// 业务结束时间
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        /// 业务最新更新时间
        /// </summary>
        public string LastModifyTime { get; set; }
        /// <summary>
        /// 创建人账户
        /// </summary>
        public string CreatorId { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 当前处理人账户
        /// </summary>
        public string CurrentHandlerId { get; set; }
        /// <summary>
        /// 当前处理人姓名
        /// </summary>
        public string CurrentHandlerName { get; set; }
        /// <summary>
        /// 转办标志
        /// </summary>
        public string TurnFlag { get; set; }
        /// <summary>
        /// 转办人账户
        /// </summary>
        public string TurnFromId { get; set; }
        /// <summary>
        /// 转办人姓名
        /// </summary>
        public string TurnFromName { get; set; }
        /// <summary>
        /// 期望办结时间
        /// </summary>
        public string NeedDoneDate { get; set; }
        /// <summary>
        /// 消息组ID
        /// </summary>
        public string ImGroupId { get; set; }
        /// <summary>
        /// 操作状态
        /// </summary>
        public string OperTag { get; set; }
        /// <summary>
        /// 事发地点
        /// </summary>
        public string Position { get; set; }
        /// <summary>
        /// 业务状态描述
        /// </summary>
        public string StateDesc
        {
            get
            {
                // "1" gives 待处理, "2" 已办结, "3" 已结案, "4" 已撤单, and anything else gives "". State must
                // be non-null here; after the JSON constructor it is null whenever sp_status was
                // missing.
                if (State.Equals("1"))
                {
                    return "待处理";
                }
                else if (State.Equals("2"))
                {
                    return "已办结";
                }
                else if (State.Equals("3"))
                {
                    return "已结案";
                }
                else if (State.Equals("4"))
                {
                    return "已撤单";
                }
                return "";
            }
        }

        /// <summary>
        /// Same mapping from an int state; for example, GetStateDesc(4) returns 已撤单 and
        /// GetStateDesc(9) returns "".
        /// </summary>
        public static string GetStateDesc(int questionstate)
        {
            if (questionstate == 1)
            {
                return "待处理";
            }
            else if (questionstate == 2)
            {
                return "已办结";
            }
            else if (questionstate == 3)
            {
                return "已结案";
            }
            else if (questionstate == 4)
            {
                return "已撤单";
            }
            return "";
        }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImgsUrl { get; set; }
        /// <summary>
        /// 音频地址
        /// </summary>
        public string VoicesUrl { get; set; }
        /// <summary>
        /// 扫描件地址
        /// </summary>
        public string ScanCodesUrl { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public List<YwQuestionAttachment> Imgs
        {
            get { return imglist; }
            // Setting null here, or on Voices or ScanCodes, makes GetAllAttachment throw on
            // AddRange.
            set { imglist = value; }
        }
        /// <summary>
        /// 音频
        /// </summary>
        public List<YwQuestionAttachment> Voices
        {
            get { return voicelist; }
            set { voicelist = value; }
        }
        /// <summary>
        /// 扫描件列表
        /// </summary>
        public List<YwQuestionAttachment> ScanCodes
        {
            get { return scanCodeslist; }
            set { scanCodeslist = value; }
        }
        /// <summary>
        /// 功能链接
        /// </summary>
        public List<YwQuestionAttachment> FunctionUrlTypes
        {
            get { return functionUrlTypeslist; }
            // GetAllAttachment does not include this list, and Convert does not use it.
            set { functionUrlTypeslist = value; }
        }


        /// <summary>
        /// 转换为MessageCenterRecord
        /// </summary>
        /// <returns></returns>
        public MessageCenterRecord Convert()
        {
            // AccountType 2 and RecordType 2 mark the entry as a quick-handling case, where the
            // expert request uses 1 and 0. CreateTime comes from CreateTimeL, which the JSON
            // constructor leaves null unless a caller sets it. int.Parse(State) throws for a null
            // or non-numeric State; "1" gives QuestionState 1 and StateDesc 待处理.
            MessageCenterRecord m = new MessageCenterRecord()
           {
               QuestionId = this.Sid,           
               Account = this.ImGroupId,
               QuestionCname = this.CreatorId,              
               QuestionSid = this.CurrentHandlerId,
               AccountType = 2,
               LastMessage = this.Content,
               CreateTime = this.CreateTimeL,
               DisplayTime = this.CreateTime,
               YwQuestionName = GetQuestionName(),
               Name = this.CreatorName,              
               QuestionState = int.Parse(this.State),
               StateDesc = this.StateDesc,
               QuestionNo = this.SerialNo,
               RecordType = 2,
               OperTag = this.OperTag,
           };
            return m;
        }
        /// <summary>
        /// 获取所有附件
        /// </summary>
        /// <returns></returns>
        public List<YwQuestionAttachment> GetAllAttachment()
        {
            // Builds a new list with the images first, then the voices, then the scans. One image,
            // two voices and one scan give 4 items. Changing the result leaves the source lists
            // unchanged.
            List<YwQuestionAttachment> attacmentList = new List<YwQuestionAttachment>();
            attacmentList.AddRange(this.imglist);
            attacmentList.AddRange(this.voicelist);
            attacmentList.AddRange(this.ScanCodes);
            return attacmentList;
        }

        /// <summary>
        ///  获取业务名称
        /// </summary>
        /// <returns></returns>
        public string GetQuestionName() { 
            // For example, CreatorName "Desk" and SerialNo "A7" give "Desk【A7】"; a null part joins
            // as empty.
            return CreatorName + "【" + SerialNo + "】";
        }
    }
}
