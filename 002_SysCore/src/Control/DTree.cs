/*
 * Accumulates script for the client-side dTree library. The constructor declares the tree
 * variable, each add method appends one add(...) statement, and GetTree wraps the whole script in
 * a script block that writes the tree.
 */
namespace SysCore.Control
{
    public class DTree
    {
        private string tree_script = "";
        private string tree_id = "";

        public DTree(string tree_id)
        {
            this.tree_id = tree_id;
            tree_script = "var " + tree_id + " = new dTree('" + tree_id + "');";
        }

        public void AddParentNode(string id, string parent_id, string title)
        {
            // id and parent_id are inserted unquoted, so they must be valid JavaScript expressions
            // such as numbers, while title is single-quoted.
            tree_script += tree_id + ".add(" + id + "," + parent_id + ", '" + title + "');\n";
        }

        public void AddChildNode(string id, string parent_id, string title, string url, string tip, string target, string node_image)
        {
            // Every argument here is single-quoted, so ids are passed to dTree as strings.
            tree_script += tree_id + ".add('" + id.ToString() + "', '" + parent_id.ToString() + "', '" + title + "','" + url + "','" + tip + "','" + target + "','" + node_image + "');\n";
        }

        public string GetTree()
        {
            string htmls;
            htmls = "<script type='text/javascript'>\n" + tree_script + "document.write(" + tree_id + ");\n</script>";
            return htmls;
        }

    }
}
