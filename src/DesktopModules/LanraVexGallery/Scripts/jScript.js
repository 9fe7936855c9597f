/*
 * LanraVexGallery client script: the lightbox overlay that the server's start-up scripts feed, for the
 * SMB-Lite / PhotoSwipe selections (jQuery plugin PhotoSwipeFramework3Clite) and the Social Media Box (LanraVexSmb).
 * Written with jQuery, never $: the deep-link script releases $ with jQuery.noConflict().
 */
var LanraVexLightbox = {
    galleries: {},

    embedUrls: {
        youtube: 'https://www.youtube.com/embed/',
        vimeo: 'https://player.vimeo.com/video/',
        wistia: 'https://fast.wistia.net/embed/iframe/'
    },

    shareUrls: {
        facebook: 'https://www.facebook.com/sharer/sharer.php?u=',
        twitter: 'https://twitter.com/intent/tweet?url=',
        googleplus: 'https://plus.google.com/share?url=',
        linkedin: 'https://www.linkedin.com/shareArticle?mini=true&url=',
        pinterest: 'https://pinterest.com/pin/create/link/?url='
    },

    /* Keeps a gallery's items {id, type, src, source, videoId, width, height, title, ...} and opens a thumbnail clicked before. */
    register: function (containerId, gallery) {
        LanraVexLightbox.galleries[containerId] = gallery;
        var pending = LanraVexLightbox.pending;
        if (pending && jQuery('#' + containerId).has(pending).length) {
            LanraVexLightbox.pending = null;
            LanraVexLightbox.click(pending);
        }
    },

    /* Opens the item of a clicked thumbnail; false when its gallery has it. A click before the gallery's start-up script
       ran (the deep link clicks on document ready) waits for it. */
    click: function (anchor) {
        for (var containerId in LanraVexLightbox.galleries) {
            if (!jQuery('#' + containerId).has(anchor).length) continue;
            var gallery = LanraVexLightbox.galleries[containerId], id = String(jQuery(anchor).attr('data-id'));
            for (var i = 0; i < gallery.items.length; i++) {
                if (String(gallery.items[i].id) === id) {
                    LanraVexLightbox.open(gallery, i);
                    return false;
                }
            }
            return true;
        }
        LanraVexLightbox.pending = anchor;
        return false;
    },

    mediaHtml: function (item, autoplay) {
        var size = item.width && item.height ? ' width="' + item.width + '" height="' + item.height + '"' : '';
        if (item.videoId && LanraVexLightbox.embedUrls[item.source])
            return '<iframe class="lvg-embed"' + size + ' src="' + LanraVexLightbox.embedUrls[item.source] + encodeURIComponent(item.videoId) +
                (autoplay ? '?autoplay=1' : '') + '" frameborder="0" allowfullscreen></iframe>';
        if (item.type === 'video')
            return '<video class="lvg-video" controls' + (autoplay ? ' autoplay' : '') + size + ' src="' + item.src + (/\.\w+$/.test(item.src) ? '' : '.mp4') + '"></video>';
        if (item.type === 'audio')
            return '<audio class="lvg-audio" controls' + (autoplay ? ' autoplay' : '') + ' src="' + item.src + '"></audio>';
        return '<img class="lvg-image" src="' + item.src + '" alt="" />';
    },

    open: function (gallery, index) {
        var item = gallery.items[index], texts = gallery.texts, overlay = jQuery('#lvg-overlay');
        if (!overlay.length) {
            overlay = jQuery('<div id="lvg-overlay" class="lvg-overlay"><div class="lvg-box"><div class="lvg-media"></div>' +
                '<div class="lvg-title"></div><div class="lvg-info"></div><div class="lvg-share"></div>' +
                '<a href="#" class="lvg-prev"></a><span class="lvg-count"></span><a href="#" class="lvg-next"></a><a href="#" class="lvg-close"></a></div></div>').appendTo('body');
        }
        overlay.find('.lvg-media').html(LanraVexLightbox.mediaHtml(item, gallery.autoplay));
        overlay.find('.lvg-title').text(item.title || '').toggle(!!item.title);
        var info = jQuery('<div/>');
        if (item.description) jQuery('<p class="lvg-description"/>').text(item.description).appendTo(info);
        if (item.rating !== undefined) jQuery('<span class="lvg-rating"/>').text('\u2605 ' + item.rating).appendTo(info);
        if (item.uploader !== undefined) jQuery('<span class="lvg-uploader"/>').text(' #' + item.uploader).appendTo(info);
        if (item.date) jQuery('<span class="lvg-date"/>').text(' ' + String(item.date).substring(0, 10)).appendTo(info);
        if (item.download) jQuery('<a class="lvg-download"/>').attr('href', item.download).text(texts.download).appendTo(info);
        overlay.find('.lvg-info').empty().append(info.contents());
        var share = overlay.find('.lvg-share').empty();
        if (item.socialUrl) {
            var url = encodeURIComponent(new URL(item.socialUrl, window.location.href).href);
            jQuery.each(gallery.share, function (network, on) {
                if (on) jQuery('<a target="_blank" class="lvg-share-' + network + '"/>').attr('href', LanraVexLightbox.shareUrls[network] + url).text(texts[network]).appendTo(share);
            });
        }
        overlay.find('.lvg-count').text((index + 1) + ' ' + texts.of + ' ' + gallery.items.length);
        overlay.find('.lvg-close').text(texts.close).off('click').on('click', function (e) { e.preventDefault(); LanraVexLightbox.close(); });
        overlay.find('.lvg-prev').text(texts.previous).toggle(index > 0).off('click').on('click', function (e) { e.preventDefault(); LanraVexLightbox.open(gallery, index - 1); });
        overlay.find('.lvg-next').text(texts.next).toggle(index < gallery.items.length - 1).off('click').on('click', function (e) { e.preventDefault(); LanraVexLightbox.open(gallery, index + 1); });
        overlay.attr('data-id', item.id).show();
    },

    close: function () {
        jQuery('#lvg-overlay').find('.lvg-media').empty().end().hide();
    }
};

jQuery(document).on('click', 'a[data-id]', function () { return LanraVexLightbox.click(this); });

/* Registered by the server after every render of the grid, also after a partial postback: the overlay of the grid before closes. */
function TGSlideShow_Load() {
    LanraVexLightbox.close();
}

/* SMB-Lite (smbType true) and PhotoSwipe: options, the texts LightboxText1..17, and {items: [...]} */
jQuery.fn.PhotoSwipeFramework3Clite = function (options, texts, data) {
    return this.each(function () {
        LanraVexLightbox.register(this.id, {
            items: data.items,
            autoplay: options.bOnLoadPlay,
            share: options.showSocialButtons ? {
                facebook: options.showFacbookLikeButton, twitter: options.showTwitterLikeButton, googleplus: options.showGooglePlusLikeButton,
                linkedin: options.showLinkedinLikeButton, pinterest: options.showPinterestLikeButton
            } : {},
            texts: {
                close: texts.text1, previous: texts.text2, next: texts.text3, facebook: texts.text5, twitter: texts.text6, googleplus: texts.text7,
                linkedin: texts.text8, pinterest: texts.text9, of: texts.text12, download: texts.text16
            }
        });
    });
};

/* Social Media Box: the data block of GenerateDataInit, the options of GenerateScriptInit and the items of GenerateItemScript. */
var LanraVexSmb = {
    init: function (data, options, items) {
        var s = data.settings;
        LanraVexLightbox.register(options.containerID, {
            autoplay: options.autoplayVideo,
            share: options.showSharing ? { twitter: s.ShowTwitter, googleplus: s.ShowGooglePlus, linkedin: s.ShowLinkedin, pinterest: s.ShowPinterst } : {},
            texts: { close: 'Close', previous: 'Previous', next: 'Next', twitter: 'Twitter', googleplus: 'Google+', linkedin: 'LinkedIn', pinterest: 'Pinterest', of: 'of', download: 'Download' },
            items: jQuery.map(items, function (i) {
                var embedded = i.type === 'video' && i.videoType !== 'html5';
                return {
                    id: i.mediaID, type: i.type, src: embedded ? null : i.itemResource, source: embedded ? i.videoType : null, videoId: embedded ? i.itemResource : null,
                    width: i.mWidth, height: i.mHeight, title: i.title, description: i.description, socialUrl: i.mediaBackURL, download: i.downloadUrl,
                    rating: i.ratingValue, uploader: i.userIDUploader, date: i.DateUploaded
                };
            })
        });
    }
};
