namespace LannoDor.Core.Models
{
    /// <summary>
    /// How showing a custom form ended: submitted (with its data), cancelled, or failed (with the
    /// reason).
    /// </summary>
    public class CustomFormShowResult
    {
        private CustomFormShowResult()
        {
        }

        public bool IsSubmitted => SubmissionJson is not null;

        public bool IsCancelled { get; private init; }

        public string FailureReason { get; private init; }

        public string SubmissionJson { get; private init; }

        public CustomFormPayloadFormat PayloadFormat { get; private init; }

        public static CustomFormShowResult Submitted(string json, CustomFormPayloadFormat format) =>
            new() { SubmissionJson = json, PayloadFormat = format };

        public static CustomFormShowResult Cancelled() => new() { IsCancelled = true };

        public static CustomFormShowResult Failed(string reason) => new() { FailureReason = reason };
    }
}
