using Stage.Api.FactoryPattern.ServiceCollection;

namespace Stage.Api.FactoryPattern.SimpleFactory
{
    /// <summary>
    /// 学校里的人
    /// </summary>
    public enum EmPeople
    {
        家长,
        老师,
        学生,
        校长,
        校花
    }

    /// <summary>
    /// 人
    /// </summary>
    public abstract class MoPeople
    {
        public string Name { get; set; }

        /// <summary>
        /// 身份
        /// </summary>
        protected abstract string Role { get; }

        /// <summary>
        /// 说话: one line, such as "家长小明1：老师你好".
        /// </summary>
        public virtual string Say(string words)
        {
            return string.Format("{0}{1}：{2}\n", Role, Name, words);
        }
    }

    public class MoParent : MoPeople
    {
        protected override string Role { get { return "家长"; } }
    }

    public class MoTeacher : MoPeople
    {
        protected override string Role { get { return "老师"; } }
    }

    public class MoStudent : MoPeople
    {
        protected override string Role { get { return "学生"; } }
    }

    public class MoHeadeMaster : MoPeople
    {
        protected override string Role { get { return "校长"; } }
    }

    public class MoSchoolBelle : MoPeople
    {
        protected override string Role { get { return "校花"; } }
    }

    /// <summary>
    /// 简单工厂: 家长, 老师 and 学生 are new on every call; there is one 校长 and one 校花, shared by
    /// every call and every request.
    /// </summary>
    public class MoSimpleFactory
    {
        public MoPeople GetPeople(EmPeople people)
        {
            switch (people)
            {
                case EmPeople.家长:
                    return new MoParent();
                case EmPeople.老师:
                    return new MoTeacher();
                case EmPeople.校长:
                    return Singleton<MoHeadeMaster>.Current;
                case EmPeople.校花:
                    return Singleton<MoSchoolBelle>.Current;
                default:
                    return new MoStudent();
            }
        }
    }
}
