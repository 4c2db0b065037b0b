/*
 * Base scroll listener for paged loading in a RecyclerView. On each scroll it compares the item
 * count with the count recorded when the last page arrived. Once a load has finished and the last
 * visible item comes within five items of the end, it increments the page and calls OnLoadMore.
 * _loading stays true from each request until the item count grows, so a new request waits for the
 * previous one to add items. The layout manager must be a LinearLayoutManager because of the cast
 * in OnScrolled.
 */
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Utils;

public abstract class EndlessRecyclerViewScrollListener : RecyclerView.OnScrollListener
{
    private int _currentPage;
    private int _previousTotalItemCount;
    private bool _loading;
    private readonly int _visibleThreshold;
    private readonly int _startingPageIndex;

    private readonly RecyclerView.LayoutManager _layoutManager;

    public abstract void OnLoadMore(int page, int totalItemsCount, RecyclerView view);

    protected EndlessRecyclerViewScrollListener(RecyclerView.LayoutManager layoutManager)
    {
        _layoutManager = layoutManager;

        _currentPage = 0;
        _previousTotalItemCount = 0;
        _loading = true;
        _visibleThreshold = 5;
        _startingPageIndex = 0;
    }

    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
    {
        var totalItemCount = _layoutManager.ItemCount;
        var lastVisibleItemPosition = ((LinearLayoutManager)_layoutManager).FindLastVisibleItemPosition();

        // A shrinking count restarts paging at the start index. _loading is set only when the list
        // is empty, so the next growth counts as the first page arriving.
        if (totalItemCount < _previousTotalItemCount)
        {
            _currentPage = _startingPageIndex;
            _previousTotalItemCount = totalItemCount;
            if (totalItemCount == 0)
            {
                _loading = true;
            }
        }

        if (_loading && totalItemCount > _previousTotalItemCount)
        {
            _loading = false;
            _previousTotalItemCount = totalItemCount;
        }

        // For example, with 20 items and last visible position 16, 16 + 5 = 21 > 20, so page 1 is
        // requested; at position 14, 19 is not greater than 20.
        if (!_loading && lastVisibleItemPosition + _visibleThreshold > totalItemCount)
        {
            _currentPage++;
            OnLoadMore(_currentPage, totalItemCount, recyclerView);
            _loading = true;
        }
    }

    /// <summary>
    /// Restores the constructor's state so that paging starts from page 0 again and waits for the
    /// first items to arrive.
    /// </summary>
    public void ResetState()
    {
        _currentPage = _startingPageIndex;
        _previousTotalItemCount = 0;
        _loading = true;
    }
}
