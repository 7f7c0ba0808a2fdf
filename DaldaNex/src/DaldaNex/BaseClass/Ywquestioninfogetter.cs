/*
 * Data model for a work-order detail as filled by YwGetQuestionDetail. It holds attachment
 * entries, a detail record with separate image, voice, scan-code and file lists, and a conversion
 * into a MessageCenterRecord. Each list starts empty, so parsing code can Add without null checks.
 * Attachments builds a fresh combined copy on every read, whereas Files exposes the record's own
 * list and has no setter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DaldaNex.Helper;

namespace DaldaNex.BaseClass
{
    #region 问题内容返回数据
    /// <summary>
    /// ThumbnailPath and IsLocalFile are not set by the detail parsing, so they keep their defaults
    /// until other code fills them.
    /// </summary>
    public class YwQuestionAttachment
    {
        public string type { get; set; }
        public string value { get; set; }
        public string ThumbnailPath { get; set; } //缩略图
        public bool IsLocalFile { get; set; }
        
    }

    public class YWQuestionDetail
    {
        public YWQuestionDetail()
        {
            title = "";
            content = "";
            // The "N" default keeps is_urgent non-null, which convert relies on when it calls
            // Equals.
            is_urgent = "N";
        }

        public string account { get; set; }
        public string question_id { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string is_urgent { get; set; }
        public string is_upgrade { get; set; }
        public string is_itsm { get; set; }
        public string ItsmId { get; set; }
        public string question_no { get; set; }
        public string state { get; set; }
        public string create_date { get; set; }
        public string question_busi_id { get; set; } //专题
        public string position { get; set; }

        public string KnowledgeType { get; set; }
        public string imgs_url { get; set; }
        public string voices_url { get; set; }
        public string scanCodes_url { get; set; }

        // 问题单详情(QuestionDetail 表)
        public string jgid { get; set; }
        public string description { get; set; }
        public string initial_enter_code { get; set; }
        public string category_1 { get; set; }
        public string category_2 { get; set; }
        public string category_3 { get; set; }
        public string project_name { get; set; }
        public string business_system { get; set; }
        public string receipter { get; set; }
        public string satisfaction_survey_grant { get; set; }
        public bool mq { get; set; }
        public int source { get; set; }
        public string modify_time { get; set; }


        private List<YwQuestionAttachment> img_list = new List<YwQuestionAttachment>();
        /// <summary>
        /// The setters replace the backing list; a null list would make the AddRange calls in
        /// Attachments throw.
        /// </summary>
        public List<YwQuestionAttachment> imgs { get { return img_list; } set { img_list = value; } }

        private List<YwQuestionAttachment> voice_list = new List<YwQuestionAttachment>();
        public List<YwQuestionAttachment> voices { get { return voice_list; } set { voice_list = value; } }

        private List<YwQuestionAttachment> scanCodes_list = new List<YwQuestionAttachment>();
        public List<YwQuestionAttachment> scanCodes { get { return scanCodes_list; } set { scanCodes_list = value; } }

        private List<YwQuestionAttachment> files = new List<YwQuestionAttachment>();
        /// <summary>
        /// 工单从微信传送过来的附件.包括图片和语音
        /// </summary>
        public List<YwQuestionAttachment> Files
        {
            get { return files; }
        }

        /// <summary>
        /// 所有附件
        /// </summary>
        public List<YwQuestionAttachment> Attachments
        {
            // Each read returns a new list with images first, then voices, then scan codes; Files
            // is not included. With 2 images, 1 voice and 0 codes the result holds 3 items in that
            // order, and changing it does not change the record.
            get
            {
                List<YwQuestionAttachment> a = new List<YwQuestionAttachment>();
                a.AddRange(img_list);
                a.AddRange(voice_list);
                a.AddRange(scanCodes);
                return a;
            }
        }

        /// <summary>
        /// account fills Account, Name and QuestionCname. question_busi_id, possibly prefixed with
        /// the creator name during parsing, becomes YwQuestionName. Only the exact value "Y" counts
        /// as urgent, so "y" or "N" give false.
        /// </summary>
        public MessageCenterRecord convert()
        {
            MessageCenterRecord record = new MessageCenterRecord();
            record.QuestionId = question_id;
            record.Account = account;
            record.LastMessage = content;
            record.CreateTime = create_date;
            record.YwQuestionName = question_busi_id;
            record.Name = account;
            record.QuestionCname = account;
            if (is_urgent.Equals("Y"))
                record.Questionurgent = true;
            else
                record.Questionurgent = false;
            return record;
        }
#endregion
    }
  
}
