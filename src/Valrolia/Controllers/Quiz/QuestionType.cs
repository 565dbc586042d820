namespace Valrolia.Controllers.Quiz
{
    /// <summary>Whether a question's answers are texts or pictures.</summary>
    public enum QuestionType
    {
        Text,
        Image
    }
}
