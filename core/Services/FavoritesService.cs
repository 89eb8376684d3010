using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Favourites of a project (service collection "favorites"), kept in the local store too,
    /// which answers while the service is out of reach. Changes go to the service first.
    /// </summary>
    public class FavoritesService
    {
        private const string Collection = "favorites";

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IAccountService _accountService;

        public FavoritesService(ApiClient client, EntityRepository repository, IAccountService accountService)
        {
            _client = client;
            _repository = repository;
            _accountService = accountService;
        }

        /// <summary>
        /// The project's favourites the account sees: its own, the public ones and those shared
        /// with it.
        /// </summary>
        public async Task<List<Favorite>> GetFavorites(Guid projectId)
        {
            var favorites = await _repository.FetchAndStore(() => _client.GetList<Favorite>(Collection, default, ("projectId", projectId)),
                f => f.ProjectId == projectId, f => f.Id);

            var me = _accountService.Account?.Id;
            return favorites
                .Where(f => f.OwnerId == me || f.Permission == FavoritePermission.Public
                    || f.Permission == FavoritePermission.Shared && f.SharedWith.Contains(me))
                .OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        public Task<Favorite> Add(Guid projectId, Client.Entities.FavoriteItem.ItemType itemType, Guid itemId, string name, FavoritePermission permission)
        {
            var account = _accountService.Account;
            return Save(new Favorite
            {
                Id = Guid.NewGuid(),
                ProjectId = projectId,
                OwnerId = account.Id,
                OwnerName = $"{account.FirstName} {account.LastName}".Trim(),
                Name = name,
                ItemType = itemType,
                ItemId = itemId,
                Permission = permission
            });
        }

        public async Task<Favorite> Save(Favorite favorite)
        {
            var saved = await _client.Put(Collection, favorite.Id.ToString(), favorite);
            _repository.Save(saved.Id, saved);
            return saved;
        }

        public async Task Remove(Favorite favorite)
        {
            await _client.Delete($"api/{Collection}/{favorite.Id}");
            _repository.Delete<Favorite>(favorite.Id);
        }

        /// <summary>
        /// The accounts a favourite can be shared with: every other account of the service.
        /// </summary>
        public async Task<List<Account>> GetUsers() =>
            (await _client.GetList<Account>("accounts", default)).Where(a => a.Id != _accountService.Account?.Id).ToList();
    }
}
