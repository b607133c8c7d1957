/*
 * Holds one configuration record as a plain data object: an integer cf_id and seven string fields,
 * each exposed by a read/write property over a private backing field. The properties do no
 * validation or conversion, so any value, including null, is stored and returned unchanged.
 */
using System.Web;

public class Config
{
    private int cf_id_;
    private string cf_code_;
    private string cf_name_;
    private string cf_value_;
    private string cf_intro_;
    private string category_;
	private string cf_type_;
    private string value_list_;

    public int cf_id
    {
        get { return cf_id_; }
        set { cf_id_ = value; }
    }
    public string cf_code
    {
        get { return cf_code_; }
        set { cf_code_ = value; }
    }
    public string cf_name
    {
        get { return cf_name_; }
        set { cf_name_ = value; }
    }
    public string cf_value
    {
        get { return cf_value_; }
        set { cf_value_ = value; }
    }
    public string cf_intro
    {
        get { return cf_intro_; }
        set { cf_intro_ = value; }
    }
    public string category
    {
        get { return category_; }
        set { category_ = value; }
    }
    public string cf_type
    {
        get { return cf_type_; }
        set { cf_type_ = value; }
    }
    public string value_list
    {
        get { return value_list_; }
        set { value_list_ = value; }
    }
}
