/// <summary>
/// Plain data holder for one tutorial step: its key, heading, body text, optional follow-up topic
/// key and two display flags. The static factory forwards its arguments unchanged to the
/// constructor, mapping isPartOfIntro onto partOfbasicIntroduction.
/// </summary>
public class TutorialTopic
{
	public string key;
	public string heading;
	public string text;
	public string nextTopic;
	public string backgroundImage;
	
	public bool imageInBody;
	public bool partOfbasicIntroduction;

	public TutorialTopic(string key, string heading, string text, string nextTopic, bool isPartOfIntro, bool imageInBody)
	{
		this.key = key;
		this.heading = heading;
		this.text = text;
		this.nextTopic = nextTopic;
		this.partOfbasicIntroduction = isPartOfIntro;
		this.imageInBody = imageInBody;
	}
	
	public static TutorialTopic TutorialTopicStatic(string key, string heading, string text, string nextTopic, bool isPartOfIntro, bool imageInBody)
	{
		return new TutorialTopic(key, heading, text, nextTopic, isPartOfIntro, imageInBody);
	}
}
