using System.IO;
using System.Resources;
using Pronounce;
using Xunit;

namespace Licenses.Tests
{
	public class LocalizationTests
	{
		[Fact]
		public void Text_falls_back_for_a_missing_or_empty_key_and_FindFirstText_finds_by_prefix()
		{
			// A random file name keeps concurrent runs from sharing one file.
			string resx = Path.Combine(Path.GetTempPath(), "Localization-" + Path.GetRandomFileName() + ".resx");
			using (ResXResourceWriter writer = new ResXResourceWriter(resx))
			{
				// An empty value counts as missing, so the fallback text is returned.
				writer.AddResource("product", "");
				writer.AddResource("size", "Taille");
				writer.AddResource("ATErr042Sample", "Sample error.");
			}
			try
			{
				Localization loc = new Localization(resx);
				Assert.Equal("Product", loc.Text(TextId.product, "Product"));
				// A key absent from the file also returns the fallback.
				Assert.Equal("Status", loc.Text(TextId.status, "Status"));
				Assert.Equal("Taille", loc.Text(TextId.size, "Size"));
				Assert.Equal("Sample error.", loc.FindFirstText("ATErr042"));
				// When no key starts with the prefix, the result is an empty string, not null.
				Assert.Equal("", loc.FindFirstText("ATErr043"));
			}
			finally
			{
				File.Delete(resx);
			}
		}

		[Fact]
		public void CultureId_is_taken_from_a_lower_case_culture_part_of_the_file_name()
		{
			string folder = Path.Combine(Path.GetTempPath(), "Localization" + System.Guid.NewGuid().ToString("N"));
			// The culture part of the file name is kept exactly as written, here "hu-hu".
			string resx = Path.Combine(Directory.CreateDirectory(folder).FullName, "Licenses.hu-hu.resx");
			using (ResXResourceWriter writer = new ResXResourceWriter(resx))
				writer.AddResource("product", "Termék");
			try
			{
				Assert.Equal("hu-hu", new Localization(resx).CultureId);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
