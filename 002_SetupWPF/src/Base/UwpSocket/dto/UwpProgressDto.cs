/*
 * Progress payload (a number and a caption) that is serialised into UwpMessage.Message.
 */
using System;

namespace SetupWPF.Base.UwpSocket.dto
{
    public class UwpProgressDto
    {
        public int Progress { get; set; }
        public string Text { get; set; }
    }
}
