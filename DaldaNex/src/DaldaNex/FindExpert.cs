/*
 * Holds one expert-request case: its text, a state code, the people involved, timestamps, and
 * three attachment lists for images, voices and scans. Nothing here fills the properties, so
 * callers set them before use. StateDesc and GetStateDesc turn a state code into its display
 * label. Convert packs the case into a MessageCenterRecord for the message list, using
 * GetQuestionName and StateDesc, and it needs State to hold a whole number. GetAllAttachment joins
 * the three attachment lists into one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DaldaNex.BaseClass;

namespace DaldaNex
{
    /// <summary>
    /// 寻求专家
    /// </summary>
    public class FindExpert
    {
        /// <summary>
        /// The attachment lists start empty, so Imgs, Voices, ScanCodes and GetAllAttachment work
        /// before anything is assigned; the property setters replace these fields outright.
        /// </summary>
        List<YwQuestionAttachment> imglist = new List<YwQuestionAttachment>();
        List<YwQuestionAttachment> voicelist = new List<YwQuestionAttachment>();
        List<YwQuestionAttachment> scanCodeslist = new List<YwQuestionAttachment>();

        /// <summary>
        /// Only Title and Content get empty-string defaults; every other string property stays null
        /// until a caller sets it.
        /// </summary>
        public FindExpert()
        {
            Title = "";
            Content = "";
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
        public string StateDesc { 
            get {
                // Reads State as text: "1" gives 待处理 (pending), "2" 已办结 (done), "3" 已结案 (closed),
                // "4" 已撤单 (withdrawn), and any other value, such as "0" or "5", gives "". State
                // must not be null, because Equals is called on it.
                if (this.State.Equals("1"))
                {
                    return "待处理";
                }
                else if (this.State.Equals("2"))
                {
                    return "已办结";
                }
                else if (this.State.Equals("3"))
                {
                    return "已结案";
                }
                else if (this.State.Equals("4"))
                {
                    return "已撤单";
                }
                return "";
            }
        }


        /// <summary>
        /// Same mapping as StateDesc, but from an int, for callers that already hold a numeric
        /// state; for example, GetStateDesc(3) returns 已结案 and GetStateDesc(0) returns "".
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
            // If any of these lists is set to null, GetAllAttachment throws on AddRange, so assign
            // an empty list instead.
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
        /// 转换为MessageCenterRecord
        /// </summary>
        /// <returns></returns>
        public MessageCenterRecord Convert()
        {
            // AccountType 1 and RecordType 0 mark the entry as an expert request. CreatorId goes
            // to QuestionCname and CurrentHandlerId to QuestionSid. The numeric-text CreateTimeL
            // feeds CreateTime, and the display CreateTime feeds DisplayTime. int.Parse(State)
            // throws if State is null or not a whole number; with State "2", QuestionState is 2
            // and StateDesc is 已办结.
            MessageCenterRecord m = new MessageCenterRecord()
            {
                QuestionId = this.Sid,              
                Account = this.ImGroupId,
                QuestionCname = this.CreatorId,               
                QuestionSid = this.CurrentHandlerId,
                AccountType = 1,
                LastMessage = this.Content,
                CreateTime = this.CreateTimeL,
                DisplayTime = this.CreateTime,               
                YwQuestionName = GetQuestionName(),
                Name = this.CreatorName,                
                QuestionState = int.Parse(this.State),
                StateDesc = this.StateDesc,
                QuestionNo = this.SerialNo,
                RecordType = 0,
                OperTag = this.OperTag
            };
            return m;
        }
        /// <summary>
        /// 获取所有附件
        /// </summary>
        /// <returns></returns>
        public List<YwQuestionAttachment> GetAllAttachment()
        {
            // Builds a new list with the images first, then the voices, then the scans. With 2
            // images, 1 voice and no scans it returns 3 items. Adding to or removing from the
            // result leaves the three source lists unchanged.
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
            // For example, CreatorName "Ops" and SerialNo "0012" give "Ops【0012】". A null part
            // joins as empty, so a null CreatorName gives "【0012】".
            return CreatorName + "【" + SerialNo + "】";
        }
    }
}
