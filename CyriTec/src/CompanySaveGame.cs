/// <summary>
/// Pairs a company's data with its online ID and actor number, which default to empty and -1.
/// </summary>
public class CompanySaveGame
{
	public Company.CompanyData companyData;
	public string companyOnlineID = string.Empty;
	public int companyOnlineActorNr = -1;

	public CompanySaveGame()
	{
	}

	public CompanySaveGame(Company company) : this(company.getCompanyData())
	{
	}

	public CompanySaveGame(Company.CompanyData companyData)
	{
		this.companyData = companyData;
	}
}
